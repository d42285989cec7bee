/*
 * One settled day of a game, as GameSceneManager saves and restores it: day, flags, people,
 * resources, item and undo use, the stock row and its draw bags, the field's open slots and
 * buildings, and the block level bag. ConvertToString writes every value as one line of
 * comma-separated integers, and ReadFromString reads them back in the same order.
 */
using System.Collections.Generic;
using ELDETEC;

public class GameStateData {
	public int		Turn;
	public bool		IsIgnoreDeadline;
	public bool		IsIgnore100000people;
	public bool		IsUseEnhancedBuilding;
	public int		Population;
	public int[]	Resources	= new int[(int)ECityRes.num];
	public int[]	ItemCount	= new int[2];
	public int		ProceedUsed;
	public int		UndoCount;

	public int[]				StockStructureTypes			= new int[StockFieldController.cNumStock];
	public Tuple<int, int>[]	StockBlocks					= new Tuple<int, int>[StockFieldController.cNumStock * BlockStructure.maxBlockSize];	//!< (type, level) ユニット順
	public int					StockRandomTypeWorkIndex;
	public int[]				StockRandomTypeWorkArray	= new int[StockFieldController.cRandomTypeWorkArraySize];

	public int[,]					Slots			= new int[GameFieldController.cNumSlotX, GameFieldController.cNumSlotY];	//!< 1:開いている
	public Tuple<int, int, int>[,]	GameFieldBlocks	= new Tuple<int, int, int>[GameFieldController.cNumSlotX, GameFieldController.cNumSlotY];	//!< (type, level, experience)、空きは type 4

	public int					BlockRandomRateIndex;
	public Tuple<int, int>[]	BlockRandomRateWorkArray	= new Tuple<int, int>[BlockRandomRate.cMaxRandomTypeWorkArraySize];

	public GameStateData() {
		for (int i = 0; i < StockBlocks.Length; ++i) {
			StockBlocks[i] = new Tuple<int, int>(0, 0);
		}
		for (int i = 0; i < BlockRandomRateWorkArray.Length; ++i) {
			BlockRandomRateWorkArray[i] = new Tuple<int, int>(0, 0);
		}
		for (int x = 0; x < GameFieldBlocks.GetLength(0); ++x) {
			for (int y = 0; y < GameFieldBlocks.GetLength(1); ++y) {
				GameFieldBlocks[x, y] = new Tuple<int, int, int>((int)EBlockType.plyUpResMix, 0, 0);
			}
		}
	}

	public string ConvertToString() {
		var values = new List<int>();
		transfer(v => { values.Add(v); return v; });
		return string.Join(",", values);
	}

	public void ReadFromString(string str) {
		string[] values = str.Split(',');
		int index = 0;
		transfer(v => int.Parse(values[index++]));
	}

	//! 全ての値を決まった順に f に通す (書き出しは値を記録し、読み込みは読んだ値を返す)
	protected void transfer(System.Func<int, int> f) {
		Turn					= f(Turn);
		IsIgnoreDeadline		= f(IsIgnoreDeadline ? 1 : 0) == 1;
		IsIgnore100000people	= f(IsIgnore100000people ? 1 : 0) == 1;
		IsUseEnhancedBuilding	= f(IsUseEnhancedBuilding ? 1 : 0) == 1;
		Population				= f(Population);
		transfer(f, Resources);
		transfer(f, ItemCount);
		ProceedUsed				= f(ProceedUsed);
		UndoCount				= f(UndoCount);

		transfer(f, StockStructureTypes);
		transfer(f, StockBlocks);
		StockRandomTypeWorkIndex	= f(StockRandomTypeWorkIndex);
		transfer(f, StockRandomTypeWorkArray);

		for (int x = 0; x < Slots.GetLength(0); ++x) {
			for (int y = 0; y < Slots.GetLength(1); ++y) {
				Slots[x, y] = f(Slots[x, y]);
				var b = GameFieldBlocks[x, y];
				GameFieldBlocks[x, y] = new Tuple<int, int, int>(f(b.Item1), f(b.Item2), f(b.Item3));
			}
		}

		BlockRandomRateIndex	= f(BlockRandomRateIndex);
		transfer(f, BlockRandomRateWorkArray);
	}

	protected static void transfer(System.Func<int, int> f, int[] array) {
		for (int i = 0; i < array.Length; ++i) {
			array[i] = f(array[i]);
		}
	}

	protected static void transfer(System.Func<int, int> f, Tuple<int, int>[] array) {
		for (int i = 0; i < array.Length; ++i) {
			array[i] = new Tuple<int, int>(f(array[i].Item1), f(array[i].Item2));
		}
	}
}
