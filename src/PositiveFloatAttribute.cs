using UnityEngine;

/// <summary>
/// 正の浮動小数点変数のクラス定義
/// </summary>
public class PositiveFloatAttribute : PropertyAttribute
{
	/// <summary>
	/// 単位
	/// </summary>
	public readonly string unit;

	// ///////////////////////////////////////////////////
	// 関数
	// ///////////////////////////////////////////////////

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public PositiveFloatAttribute()
	{

	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="unit">単位</param>
	public PositiveFloatAttribute(string unit)
	{
		this.unit = unit;
	}
}
