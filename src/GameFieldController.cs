/*
 * The board: a square grid of slots (x to the right, y downward, BlockController.cSize apart and
 * centred on this transform) that opens from the centre as the city levels up, and the drop target
 * for blocks. It keeps which unit stands on which slot, links neighbouring units of equal type and
 * level, lights the slots under a dragged block that fits, takes a dropped block only when each of
 * its units lands on an open empty slot, and answers what the field yields and what can still be
 * dropped or merged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasGroup))]
public class GameFieldController : MonoBehaviour, IDropHandler
{
	[SerializeField]
	protected GameObject slotPrehab;

	[SerializeField]
	protected GameObject blockUnitPrehab;

	public const int cNumSlotX = 6;
	public const int cNumSlotY = 6;

	//! 都市レベル (0-18) ごとに開いているスロット数。中央から近い順に開く
	protected static readonly int[] cNumOpenSlots = {
		12, 14, 16, 18, 20, 22, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36
	};

	//! ETBLR の順の隣接スロットへのずれ
	protected static readonly int[] cNeighborX = { 0, 0, -1, 1 };
	protected static readonly int[] cNeighborY = { -1, 1, 0, 0 };

	protected SlotController[,] slots;
	protected BlockUnitController[,] fieldState = new BlockUnitController[cNumSlotX, cNumSlotY];

	//! 人口、コイン、木材、ネジの順の一日の収入
	protected int[] incomes = new int[(int)ECityRes.num + 1];

	protected Transform cachedTransform;
	protected CanvasGroup canvasGroup;

	protected bool isDragging;	//! ブロックをドラッグ中
	protected bool isInvalidated;	//! 後の Update でつながりと見た目を作り直す
	protected int invalidatedFrame;	//! Invalidate されたフレーム

	public int NumSlotX { get { return cNumSlotX; } }
	public int NumSlotY { get { return cNumSlotY; } }
	public SlotController[,] Slots { get { return slots; } }
	public BlockUnitController[,] FieldState { get { return fieldState; } }
	public int[] Incomes { get { return incomes; } }
	public Transform CachedTransform { get { return cachedTransform; } }

	void Awake()
	{
		cachedTransform = transform;
		canvasGroup = GetComponent<CanvasGroup>();
		isDragging = false;
		isInvalidated = false;
	}

	void Update()
	{
		// 建物の枠線は Start 後に使えるので、見た目は Invalidate の次のフレーム以降にまとめて反映する
		if(isInvalidated && Time.frameCount > invalidatedFrame){
			isInvalidated = false;
			linkNeighbors();
			updateIncomes();
			applyUnitSprites();
		}
	}

	/*! @fn void Create(bool createSlot)
		@brief スロットを作る (指定したとき、またはまだ無いとき)。作ったスロットはすべて閉じている
	*/
	public void Create(bool createSlot = false)
	{
		if(createSlot || slots == null){
			createSlots();
		}
		UpdateSlotState();
	}

	/*! @fn void Clear()
		@brief 盤上の建物をすべて消す
	*/
	public void Clear()
	{
		foreach(var unit in fieldUnits()){
			Destroy(unit.gameObject);
		}
		fieldState = new BlockUnitController[cNumSlotX, cNumSlotY];
		isDragging = false;
		UpdateFieldState();
	}

	private void createSlots()
	{
		if(slots != null){
			foreach(var slot in slots){
				Destroy(slot.gameObject);
			}
		}
		slots = new SlotController[cNumSlotX, cNumSlotY];
		for(int y=0;y<cNumSlotY;++y){
			for(int x=0;x<cNumSlotX;++x){
				GameObject obj = Instantiate(slotPrehab);
				obj.transform.SetParent(cachedTransform);
				obj.transform.localPosition = getSlotLocalPosition(x, y);
				obj.transform.localScale = Vector3.one;
				obj.name = "Slot_" + x + "_" + y;
				obj.SetActive(false);

				SlotController slot = obj.GetComponent<SlotController>();
				slot.IsOdd = (x + y) % 2 == 1;
				slots[x, y] = slot;
			}
		}
	}

	protected Vector3 getSlotLocalPosition(int x, int y)
	{
		float size = BlockController.cSize;
		return new Vector3((x + 0.5f - cNumSlotX * 0.5f) * size, (cNumSlotY * 0.5f - y - 0.5f) * size, 0.0f);
	}

	public Vector3 GetSlotPosition(int[] slot_index)
	{
		return cachedTransform.TransformPoint(getSlotLocalPosition(slot_index[0], slot_index[1]));
	}

	public bool IsInside(int[] slot_index)
	{
		return isInside(slot_index[0], slot_index[1]);
	}

	private bool isInside(int x, int y)
	{
		return 0 <= x && x < cNumSlotX && 0 <= y && y < cNumSlotY;
	}

	private bool isOpen(int x, int y)
	{
		return isInside(x, y) && slots[x, y].gameObject.activeSelf;
	}

	private bool isOpenEmpty(int x, int y)
	{
		return isOpen(x, y) && fieldState[x, y] == null;
	}

	public BlockUnitController GetFieldState(int x, int y)
	{
		return fieldState[x, y];
	}

	private BlockUnitController getNeighbor(int x, int y, int tblr)
	{
		int nx = x + cNeighborX[tblr];
		int ny = y + cNeighborY[tblr];
		return isInside(nx, ny) ? fieldState[nx, ny] : null;
	}

	private IEnumerable<BlockUnitController> fieldUnits()
	{
		foreach(var unit in fieldState){
			if(unit != null){
				yield return unit;
			}
		}
	}

	//------------------------------------------------------------
	// スロット
	//------------------------------------------------------------
	public void SetSlotActive(int x, int y, bool active)
	{
		slots[x, y].gameObject.SetActive(active);
	}

	/*! @fn void SetActiveSlotsByLevel(int level)
		@brief 都市レベルの分だけ、中央に近いスロットから開く
	*/
	public void SetActiveSlotsByLevel(int level)
	{
		List<int> order = new List<int>();
		for(int i=0;i<cNumSlotX * cNumSlotY;++i){
			order.Add(i);
		}
		order.Sort((a, b) => {
			int diff = distanceFromCenter(a) - distanceFromCenter(b);
			return diff != 0 ? diff : a - b;
		});
		for(int i=0;i<cNumOpenSlots[level];++i){
			SlotController slot = slots[order[i] % cNumSlotX, order[i] / cNumSlotX];
			if(!slot.gameObject.activeSelf){
				slot.Open();
			}
		}
		UpdateSlotState();
	}

	//! 中央からの距離の二乗 (の 4 倍)
	private static int distanceFromCenter(int index)
	{
		int dx = 2 * (index % cNumSlotX) + 1 - cNumSlotX;
		int dy = 2 * (index / cNumSlotX) + 1 - cNumSlotY;
		return dx * dx + dy * dy;
	}

	/*! @fn void UpdateSlotState()
		@brief スロットの色を戻し、ドラッグ中は置ける (開いていて空いている) スロットに目印を出す
	*/
	public void UpdateSlotState()
	{
		ClearSlotColor();
		for(int y=0;y<cNumSlotY;++y){
			for(int x=0;x<cNumSlotX;++x){
				slots[x, y].SetEnableHead(isDragging && isOpenEmpty(x, y));
			}
		}
	}

	public void ClearSlotColor()
	{
		foreach(var slot in slots){
			slot.BlockOut();
		}
	}

	public void BeginDrag()
	{
		isDragging = true;
		UpdateSlotState();
	}

	public void EndDrag()
	{
		isDragging = false;
		UpdateSlotState();
	}

	/*! @fn void UpdateMouseOver(BlockController block)
		@brief ドラッグ中のブロックがそのまま置けるとき、その下のスロットを光らせる
	*/
	public void UpdateMouseOver(BlockController block)
	{
		int[][] slot_indexes = block.CalcSlotIndex(this);
		bool is_droppable = isDroppable(slot_indexes);
		for(int y=0;y<cNumSlotY;++y){
			for(int x=0;x<cNumSlotX;++x){
				if(is_droppable && isUnder(slot_indexes, x, y)){
					slots[x, y].BlockOver();
				}else{
					slots[x, y].BlockOut();
				}
			}
		}
	}

	private static bool isUnder(int[][] slot_indexes, int x, int y)
	{
		foreach(var index in slot_indexes){
			if(index[0] == x && index[1] == y){
				return true;
			}
		}
		return false;
	}

	private bool isDroppable(int[][] slot_indexes)
	{
		foreach(var index in slot_indexes){
			if(!isOpenEmpty(index[0], index[1])){
				return false;
			}
		}
		return true;
	}

	//------------------------------------------------------------
	// ドロップ
	//------------------------------------------------------------
	/*! @fn void OnDrop(PointerEventData eventData)
		@brief ドラッグ中のブロックのユニットがすべて開いた空きスロットに乗るとき、ブロックを盤の下に受け取る
		@note ブロックは続く OnEndDrag で親が盤になったことを見て AddDropBlock を呼ぶ
	*/
	public virtual void OnDrop(PointerEventData eventData)
	{
		if(!BlockController.blockBeginDragged){
			return;
		}
		BlockController block = BlockController.blockBeginDragged.GetComponent<BlockController>();
		int[][] slot_indexes = block.CalcSlotIndex(this);
		if(!isDroppable(slot_indexes)){
			return;
		}

		// 元のスロットと違うところに置いたか (クレーンで動かしたか)
		bool is_moved = false;
		foreach(var index in slot_indexes){
			is_moved |= !block.IsContainSlotIndex(index);
		}
		block.IsMoved = is_moved;
		block.SetSlotIndexes(slot_indexes);
		block.CachedTransform.SetParent(cachedTransform);
	}

	/*! @fn void AddDropBlock(BlockController block)
		@brief ブロックのユニットを、それぞれの SlotIndex のスロットに移す
	*/
	public void AddDropBlock(BlockController block)
	{
		foreach(var unit in block.Units){
			putUnit(unit, unit.SlotIndex[0], unit.SlotIndex[1]);
		}
		UpdateFieldState();
	}

	/*! @fn void PutBlockOn(int x, int y, EBlockType type, int level, int experience)
		@brief 保存していた建物を作ってスロットに置く
	*/
	public void PutBlockOn(int x, int y, EBlockType type, int level, int experience)
	{
		BlockUnitController unit = Instantiate(blockUnitPrehab).GetComponent<BlockUnitController>();
		unit.Experience = experience;
		unit.Set(type, level);
		unit.SetEnableShadow(false);
		putUnit(unit, x, y);
		UpdateFieldState();
	}

	private void putUnit(BlockUnitController unit, int x, int y)
	{
		unit.CachedTransform.SetParent(cachedTransform);
		unit.CachedTransform.localPosition = getSlotLocalPosition(x, y);
		unit.CachedTransform.localRotation = Quaternion.identity;
		unit.CachedTransform.localScale = Vector3.one;
		unit.SlotIndex = new int[]{x, y};
		unit.SetGameField(this);
		unit.Dropped();
		fieldState[x, y] = unit;
	}

	/*! @fn void RemoveDropBlock(BlockUnitController unit)
		@brief 建物を盤の情報から外す (マージ、クレーンで持ち上げ、ドーザーで掘ったとき)
	*/
	public void RemoveDropBlock(BlockUnitController unit)
	{
		for(int y=0;y<cNumSlotY;++y){
			for(int x=0;x<cNumSlotX;++x){
				if(fieldState[x, y] == unit){
					fieldState[x, y] = null;
				}
			}
		}
		unit.ClearNeighbors();
		UpdateFieldState();
	}

	//------------------------------------------------------------
	// 盤の状態
	//------------------------------------------------------------
	/*! @fn void UpdateFieldState()
		@brief つながりと収入をすぐに作り直し、下地と枠線は次のフレームで反映する
	*/
	public void UpdateFieldState()
	{
		linkNeighbors();
		updateIncomes();
		Invalidate();
	}

	/*! @fn void Invalidate()
		@brief 建物が変わった (レベルアップなど) ので、次のフレームの Update で盤の状態を作り直す
	*/
	public void Invalidate()
	{
		isInvalidated = true;
		invalidatedFrame = Time.frameCount;
	}

	//! 上下左右の同じ種類・同じレベルの建物をつなぐ
	private void linkNeighbors()
	{
		for(int y=0;y<cNumSlotY;++y){
			for(int x=0;x<cNumSlotX;++x){
				BlockUnitController unit = fieldState[x, y];
				if(unit == null){
					continue;
				}
				unit.ClearNeighbors();
				for(int i=0;i<4;++i){
					BlockUnitController neighbor = getNeighbor(x, y, i);
					if(BlockUnitController.IsLinkable(unit, neighbor)){
						unit.SetNeighbor((ETBLR)i, neighbor);
					}
				}
			}
		}
	}

	private void applyUnitSprites()
	{
		for(int y=0;y<cNumSlotY;++y){
			for(int x=0;x<cNumSlotX;++x){
				BlockUnitController unit = fieldState[x, y];
				if(unit != null){
					unit.ApplyBaseSprite();
					unit.ApplyBoarder(getNeighbor(x, y, (int)ETBLR.top), getNeighbor(x, y, (int)ETBLR.left));
				}
			}
		}
	}

	private void updateIncomes()
	{
		Incomes current = GetCurrentIncomes();
		incomes[0] = current.popuration;
		for(int i=0;i<(int)ECityRes.num;++i){
			incomes[i + 1] = current.cityRes[i];
		}
	}

	/*! @fn Incomes GetCurrentIncomes()
		@brief 盤の建物が一日で生む人口と資源の合計
	*/
	public Incomes GetCurrentIncomes()
	{
		Incomes result = new Incomes();
		foreach(var unit in fieldUnits()){
			if(unit.BlockType == EBlockType.house){
				result.popuration += unit.GetTotalIncome();
			}else{
				result.cityRes[(int)GameVariables.BlockTypeToCityRes(unit.BlockType)] += unit.GetTotalIncome();
			}
		}
		return result;
	}

	/*! @fn int GetDroppableSize()
		@brief 置ける一番大きいブロックのユニット数 (2連が縦か横に置ければ 2、1マスだけなら 1、置けなければ 0)
	*/
	public int GetDroppableSize()
	{
		int size = 0;
		for(int y=0;y<cNumSlotY;++y){
			for(int x=0;x<cNumSlotX;++x){
				if(isOpenEmpty(x, y)){
					if(isOpenEmpty(x + 1, y) || isOpenEmpty(x, y + 1)){
						return BlockStructure.maxBlockSize;
					}
					size = 1;
				}
			}
		}
		return size;
	}

	public bool IsFilledAll()
	{
		return GetDroppableSize() == 0;
	}

	public bool IsExistMergableBlock()
	{
		foreach(var unit in fieldUnits()){
			if(unit.IsMergable()){
				return true;
			}
		}
		return false;
	}

	/*! @fn bool IsExistPossibilityOfMerging()
		@brief クレーンで建物を一つ空きスロットに動かせば、つながってマージできるようになるか
	*/
	public bool IsExistPossibilityOfMerging()
	{
		for(int y=0;y<cNumSlotY;++y){
			for(int x=0;x<cNumSlotX;++x){
				if(!isOpenEmpty(x, y)){
					continue;
				}
				for(int i=0;i<4;++i){
					BlockUnitController neighbor = getNeighbor(x, y, i);
					if(neighbor == null){
						continue;
					}
					foreach(var unit in fieldUnits()){
						if(unit != neighbor && BlockUnitController.IsLinkable(unit, neighbor)){
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	//------------------------------------------------------------
	// 全建物のモード切り替え
	//------------------------------------------------------------
	public void SetBlocksRaycasts(bool blocksRaycasts)
	{
		canvasGroup.blocksRaycasts = blocksRaycasts;
	}

	public void SetNormalMode()
	{
		foreach(var unit in fieldUnits()){
			unit.SetNormalMode();
		}
	}

	public void SetCraneMode()
	{
		foreach(var unit in fieldUnits()){
			unit.SetCraneMode();
		}
	}

	public void SetDozerMode()
	{
		foreach(var unit in fieldUnits()){
			unit.SetDozerMode();
		}
	}

	public void SetEnableDisplayExpBar(bool enable)
	{
		foreach(var unit in fieldUnits()){
			unit.SetEnableDisplayExpBar(enable);
		}
	}

	//! 同じ種類・同じレベルの建物だけ経験値バーを出し入れする (ドラッグ中のブロックとつながる建物)
	public void SetEnableDisplayExpBar(EBlockType type, int level, bool enable)
	{
		foreach(var unit in fieldUnits()){
			if(unit.BlockType == type && unit.Level == level){
				unit.SetEnableDisplayExpBar(enable);
			}
		}
	}

	//! 使う建物が変わったので、建物の画像と収入を作り直す
	public void InvalidateBuildings()
	{
		foreach(var unit in fieldUnits()){
			unit.InvalidateBuilding();
		}
		UpdateFieldState();
	}
}
