/*
 * Holds the fixed catalogue of building types in the static Datas table, giving each its block
 * type, level, image path, price and generation effect. The constructor copies its arguments into
 * public fields and at once loads the sprite from Resources by the image path. Every sprite in the
 * table is therefore loaded when the table is first initialized, not when a building is first
 * shown. Each entry's productId equals its array index, so Datas[id] gives the building with that
 * id.
 */
using UnityEngine;

/// <summary>
/// Fields are public and writable, so a change made to an entry of Datas is seen by every reader of
/// the shared table.
/// </summary>
public class BuildingData {

	/// <summary>
	/// Equals the entry's index in Datas for every entry, running 0 to 75 without gaps.
	/// </summary>
	public int				productId;
	/// <summary>
	/// Within each group of four priced variants the table cycles house, shop, forest, factory in
	/// that order.
	/// </summary>
	public EBlockType		blockType;
	/// <summary>
	/// Zero-based, while the image file number is one higher: level 2 uses a file ending in _03.
	/// </summary>
	public int				level;
	/// <summary>
	/// Path under a Resources folder without file extension, as Resources.Load expects; it is the
	/// only input used to fill sprite.
	/// </summary>
	public string			imagePath;
	/// <summary>
	/// 0 for the 40 base entries; the variants cost 100, 500 or 2500, rising with level inside each
	/// group of twelve.
	/// </summary>
	public int				price;
	/// <summary>
	/// none for ids 0–39, genDiamond for 40–51 and genResource for 52–75.
	/// </summary>
	public EBuildingEffect	effect;
	/// <summary>
	/// 1 only on the genDiamond entries, 0 on every other entry.
	/// </summary>
	public int				genDiamond;
	/// <summary>
	/// 0.01 on genDiamond entries, 0.25 on genResource entries and 0 where effect is none.
	/// </summary>
	public float			genRate;	//!< 生産率（建物1時間あたり）
	/// <summary>
	/// 0 in every entry of the table.
	/// </summary>
	public float			resultScale;
	/// <summary>
	/// Null when Resources.Load finds no Sprite at imagePath, so code reading it should allow for
	/// null.
	/// </summary>
	public Sprite			sprite;	//瓦礫削除演出で使うテクスチャ

	/// <summary>
	/// Arguments follow field order: id, block type, level, image path, price, effect, diamond
	/// count, generation rate, result scale.
	/// </summary>
	public BuildingData(int i,EBlockType t, int l, string path, int p, EBuildingEffect e,int g_d, float g_d_r,float s) {
		productId	= i;
		blockType	= t;
		level		= l;
		imagePath	= path;
		price	= p;
		effect	= e;
		genDiamond	= g_d;
		genRate	= g_d_r;
		resultScale	= s;
		// A synchronous load during construction, so building the 76-entry table performs 76 loads
		// in a row the first time the table is used.
		sprite	= Resources.Load<Sprite>(imagePath);
	}

	/// <summary>
	/// Ids 0–39 are the ten levels of each block type in turn: house 0–9, shop 10–19, forest 20–29,
	/// factory 30–39. Ids 40–75 are priced variants in groups of four, one per block type: 40–51
	/// use 'b' images at levels 2–4 and generate diamonds, 52–63 use 'b' images at levels 5–7 and
	/// generate resources, and 64–75 use 'c' images at levels 2–4 and generate resources. For
	/// example, Datas[45] is the level 3 shop with image Shop_04b, price 500, genDiamond 1 and rate
	/// 0.01. Inserting or reordering entries would make index and productId disagree.
	/// </summary>
	public static readonly BuildingData[] Datas = new BuildingData[]{
		new BuildingData(0, EBlockType.house, 0, "Sprites/Building/House_01", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(1, EBlockType.house, 1, "Sprites/Building/House_02", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(2, EBlockType.house, 2, "Sprites/Building/House_03", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(3, EBlockType.house, 3, "Sprites/Building/House_04", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(4, EBlockType.house, 4, "Sprites/Building/House_05", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(5, EBlockType.house, 5, "Sprites/Building/House_06", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(6, EBlockType.house, 6, "Sprites/Building/House_07", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(7, EBlockType.house, 7, "Sprites/Building/House_08", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(8, EBlockType.house, 8, "Sprites/Building/House_09", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(9, EBlockType.house, 9, "Sprites/Building/House_10", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(10, EBlockType.shop, 0, "Sprites/Building/Shop_01", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(11, EBlockType.shop, 1, "Sprites/Building/Shop_02", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(12, EBlockType.shop, 2, "Sprites/Building/Shop_03", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(13, EBlockType.shop, 3, "Sprites/Building/Shop_04", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(14, EBlockType.shop, 4, "Sprites/Building/Shop_05", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(15, EBlockType.shop, 5, "Sprites/Building/Shop_06", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(16, EBlockType.shop, 6, "Sprites/Building/Shop_07", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(17, EBlockType.shop, 7, "Sprites/Building/Shop_08", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(18, EBlockType.shop, 8, "Sprites/Building/Shop_09", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(19, EBlockType.shop, 9, "Sprites/Building/Shop_10", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(20, EBlockType.forest, 0, "Sprites/Building/Wood_01", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(21, EBlockType.forest, 1, "Sprites/Building/Wood_02", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(22, EBlockType.forest, 2, "Sprites/Building/Wood_03", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(23, EBlockType.forest, 3, "Sprites/Building/Wood_04", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(24, EBlockType.forest, 4, "Sprites/Building/Wood_05", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(25, EBlockType.forest, 5, "Sprites/Building/Wood_06", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(26, EBlockType.forest, 6, "Sprites/Building/Wood_07", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(27, EBlockType.forest, 7, "Sprites/Building/Wood_08", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(28, EBlockType.forest, 8, "Sprites/Building/Wood_09", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(29, EBlockType.forest, 9, "Sprites/Building/Wood_10", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(30, EBlockType.factory, 0, "Sprites/Building/Factory_01", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(31, EBlockType.factory, 1, "Sprites/Building/Factory_02", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(32, EBlockType.factory, 2, "Sprites/Building/Factory_03", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(33, EBlockType.factory, 3, "Sprites/Building/Factory_04", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(34, EBlockType.factory, 4, "Sprites/Building/Factory_05", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(35, EBlockType.factory, 5, "Sprites/Building/Factory_06", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(36, EBlockType.factory, 6, "Sprites/Building/Factory_07", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(37, EBlockType.factory, 7, "Sprites/Building/Factory_08", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(38, EBlockType.factory, 8, "Sprites/Building/Factory_09", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(39, EBlockType.factory, 9, "Sprites/Building/Factory_10", 0, EBuildingEffect.none, 0, 0f,0f), 
		new BuildingData(40, EBlockType.house, 2, "Sprites/Building/House_03b", 100, EBuildingEffect.genDiamond, 1, 0.01f,0f),  //100コイン購入_スロット1個目　育成条件ダイヤ付き素材(資源で)
		new BuildingData(41, EBlockType.shop, 2, "Sprites/Building/Shop_03b", 100, EBuildingEffect.genDiamond, 1, 0.01f,0f),
		new BuildingData(42, EBlockType.forest, 2, "Sprites/Building/Wood_03b", 100, EBuildingEffect.genDiamond, 1, 0.01f,0f),
		new BuildingData(43, EBlockType.factory, 2, "Sprites/Building/Factory_03b", 100, EBuildingEffect.genDiamond, 1, 0.01f,0f),
		new BuildingData(44, EBlockType.house, 3, "Sprites/Building/House_04b", 500, EBuildingEffect.genDiamond, 1, 0.01f,0f),  //500コイン購入_スロット2個目　同上
		new BuildingData(45, EBlockType.shop, 3, "Sprites/Building/Shop_04b", 500, EBuildingEffect.genDiamond, 1, 0.01f,0f),
		new BuildingData(46, EBlockType.forest, 3, "Sprites/Building/Wood_04b", 500, EBuildingEffect.genDiamond, 1, 0.01f,0f),
		new BuildingData(47, EBlockType.factory, 3, "Sprites/Building/Factory_04b", 500, EBuildingEffect.genDiamond, 1, 0.01f,0f),
		new BuildingData(48, EBlockType.house, 4, "Sprites/Building/House_05b", 2500, EBuildingEffect.genDiamond, 1, 0.01f,0f),  //2500コイン_スロット3個目　同上
		new BuildingData(49, EBlockType.shop, 4, "Sprites/Building/Shop_05b", 2500, EBuildingEffect.genDiamond, 1, 0.01f,0f),
		new BuildingData(50, EBlockType.forest, 4, "Sprites/Building/Wood_05b", 2500, EBuildingEffect.genDiamond, 1, 0.01f,0f),
		new BuildingData(51, EBlockType.factory, 4, "Sprites/Building/Factory_05b", 2500, EBuildingEffect.genDiamond, 1, 0.01f,0f),
		new BuildingData(52, EBlockType.house, 5, "Sprites/Building/House_06b", 100, EBuildingEffect.genResource, 0, 0.25f,0f),  //100コイン購入_スロット1個目
		new BuildingData(53, EBlockType.shop, 5, "Sprites/Building/Shop_06b", 100, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(54, EBlockType.forest, 5, "Sprites/Building/Wood_06b", 100, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(55, EBlockType.factory, 5, "Sprites/Building/Factory_06b", 100, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(56, EBlockType.house, 6, "Sprites/Building/House_07b", 500, EBuildingEffect.genResource, 0, 0.25f,0f),  //500コイン購入_スロット2個目　同上
		new BuildingData(57, EBlockType.shop, 6, "Sprites/Building/Shop_07b", 500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(58, EBlockType.forest, 6, "Sprites/Building/Wood_07b", 500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(59, EBlockType.factory, 6, "Sprites/Building/Factory_07b", 500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(60, EBlockType.house, 7, "Sprites/Building/House_08b", 2500, EBuildingEffect.genResource, 0, 0.25f,0f),  //2500コイン_スロット3個目　同上
		new BuildingData(61, EBlockType.shop, 7, "Sprites/Building/Shop_08b", 2500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(62, EBlockType.forest, 7, "Sprites/Building/Wood_08b", 2500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(63, EBlockType.factory, 7, "Sprites/Building/Factory_08b", 2500, EBuildingEffect.genResource, 0, 0.25f,0f),

		new BuildingData(64, EBlockType.house, 2, "Sprites/Building/House_03c", 100, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(65, EBlockType.shop, 2, "Sprites/Building/Shop_03c", 100, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(66, EBlockType.forest, 2, "Sprites/Building/Wood_03c", 100, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(67, EBlockType.factory, 2, "Sprites/Building/Factory_03c", 100, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(68, EBlockType.house, 3, "Sprites/Building/House_04c", 500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(69, EBlockType.shop, 3, "Sprites/Building/Shop_04c", 500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(70, EBlockType.forest, 3, "Sprites/Building/Wood_04c", 500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(71, EBlockType.factory, 3, "Sprites/Building/Factory_04c", 500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(72, EBlockType.house, 4, "Sprites/Building/House_05c", 2500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(73, EBlockType.shop, 4, "Sprites/Building/Shop_05c", 2500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(74, EBlockType.forest, 4, "Sprites/Building/Wood_05c", 2500, EBuildingEffect.genResource, 0, 0.25f,0f),
		new BuildingData(75, EBlockType.factory, 4, "Sprites/Building/Factory_05c", 2500, EBuildingEffect.genResource, 0, 0.25f,0f),
	};
}
