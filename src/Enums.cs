/*
 * The game's enumerations in one place: block and resource types, building effects, items, finish
 * reasons, screens, licence pages, store products, resource bag sizes and neighbour directions.
 */

//! 建物の種類 (0-3 は Colors.blockType の添字、plyUpResMix は報酬の資源三種／GameStateData の空きマス)
public enum EBlockType {
	house,
	shop,
	forest,
	factory,
	plyUpResMix,
}

//! 街の資源
public enum ECityRes {
	coin,
	wood,
	screw,
	num,
}

//! 購入建物の効果
public enum EBuildingEffect {
	none,
	genDiamond,
	genResource,
	scaleDiamond,
}

//! アイテム (itemButtons の添字)
public enum EItemType {
	crane,
	dozer,
}

//! ゲーム終了の理由 (テキスト 3100-3103 の順)
public enum EFinishReason {
	successed,
	cantBuy,
	cantDrop,
	overTurn,
}

//! 画面
public enum EScene {
	game,
	quit,
	result,
	menu,
	store,
	storeItemDialog,
	dictionary,
	history,
	tutorial,
	tutorialContents,
	license,
	adship,
}

//! ライセンス画面の表示内容
public enum ELicenseMode {
	credit,
	notationCommercial,
	notationFund,
}

//! ストアの課金商品
public enum EStoreProduct {
	noAds,
}

//! 資源アイコンの袋 (量の log8)
public enum EBagType {
	none,
	small,
	medium,
	large,
}

//! 隣接方向 (BlockUnitController の土台スプライト番号の bit)
public enum ETBLR {
	top,
	bottom,
	left,
	right,
}
