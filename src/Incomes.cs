/*
 * One day's incomes of the field: the people the houses bring and the coin, wood and screw of the
 * other buildings.
 */

public class Incomes {
	public int		popuration;
	public int[]	cityRes	= new int[(int)ECityRes.num];
}
