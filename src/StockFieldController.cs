/*
 * Holds the row of four upcoming blocks: the first three are shown and usable, and the fourth is
 * the next block under nextCoverTransform. Update runs a small state machine. Supply drops the
 * front block, shifts the rest left and adds a new block at the end. Arrange eases each block
 * toward its slot and fills gaps one at a time; once the row is full it saves state and switches
 * to idle, which asks for a finish check and lifts the touch blocker. Blocks dropped on the field
 * go to the slot nearest their x position, and new block types come from a shuffled bag of nine
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;
using PlayerPrefs = ELDETEC.PlayerPrefsEx;
using UnityEngine.EventSystems;

public class StockFieldController : MonoBehaviour, IDropHandler
{
	[SerializeField]
	protected GameObject blockPrehab;

	[SerializeField]
	protected Transform contentTransform;

	[SerializeField]
	protected RectTransform nextCoverTransform;

	[SerializeField]
	protected GameObject touchBlocker;

	protected CanvasGroup canvasGroup;

	protected Vector3[] slotPoses;

	/// <summary>
	/// Block in each slot, index 0 leftmost; null marks a gap. The public getter returns this live
	/// array, not a copy.
	/// </summary>
	protected BlockController[] currStockArray;

	public BlockController[] CurrStockArray {
		get {
			return currStockArray;
		}
	}

	/// <summary>
	/// Width of one slot in content units, set in create.
	/// </summary>
	protected float stockUnitSize;
	public const int cNumStock = 4;

	/// <summary>
	/// Centre x of slot 0, set in create so the four slots are centred on the content.
	/// </summary>
	protected float startLocationX;
	protected float startLocationY = -80;

	protected GameFieldController gameField;

	protected int randomTypeWorkIndex;
	public int RandomTypeWorkIndex
	{
		get { return randomTypeWorkIndex; }
		set { randomTypeWorkIndex = value; }
	}

	/// <summary>
	/// Bag of type indexes drawn in order and reshuffled whenever the draw index wraps to 0.
	/// Holding six 0s and three 1s, every nine draws from index 0 give six of type 0 and three of
	/// type 1.
	/// </summary>
	protected int[] randomTypeWorkArray;
	public int[] RandomTypeWorkArray
	{
		get { return randomTypeWorkArray; }
	}
	public const int cRandomTypeWorkArraySize = 9;


	/* State */
	protected enum EState 
	{
		idle,
		arrange,
		supply,
	}
	protected EState state;
	/// <summary>
	/// changeState only writes here; the switch happens at the start of the next Update, so a state
	/// never changes in the middle of its own update.
	/// </summary>
	protected EState nextState;
	protected int stateCounter;
	protected float stateTimer;

	protected RectTransform rectTransform;

	void Awake()
	{
		stateCounter = 0;
		stateTimer = 0.0f;
		state = EState.idle;
		nextState = EState.idle;
		rectTransform = GetComponent<RectTransform>();
		canvasGroup = GetComponent<CanvasGroup>();
		randomTypeWorkArray = new int[cRandomTypeWorkArraySize] {0,0,0,0,0,0,1,1,1};
	}

	void Update()
	{
		stateCounter += 1;
		stateTimer += Time.deltaTime;

		/* State Machine */ 
		if(state != nextState) 
		{
			// Entering a state resets the counter to 0 so that state's first-frame setup runs.
			// Because the counter is incremented before this check, that setup runs only on a real
			// change, not for the initial idle at start-up.
			state = nextState;
			stateCounter = 0;
			stateTimer = 0.0f;
		}
		switch(state)
		{

		case EState.idle: updateIdle(); break;
		case EState.arrange: updateArrange(); break;
		case EState.supply: updateSupply(); break;
		}
	}

	public bool IsIdle()
	{
		// True only when no change is pending either, so a supply or arrange that was just
		// requested counts as busy.
		return state == EState.idle && nextState == EState.idle;
	}

	private void changeState(EState next_state)
	{
		nextState = next_state;
	}

	private void updateIdle()
	{
		if (stateCounter == 0)
		{
			// On entering idle the field asks the scene manager to judge whether play has
			// finished, and lets touches through again.
			GameSceneManager.Instance.RequestJudgeFinish();
			touchBlocker.SetActive(false);
		}
	}

	private void updateArrange()
	{
		if(stateCounter==0) 
		{
			// Touches are blocked while blocks are moving.
			touchBlocker.SetActive(true);
		}
		
		bool is_all_finished = true;
		for(var i =0; i < currStockArray.Length; ++i) 
		{
			bool is_finished = true;
			if(currStockArray[i] != null) 
			{
				// Each block moves toward its slot; the step factor follows frame time (60 ×
				// deltaTime) but is capped at 0.3 on long frames.
				currStockArray[i].transform.localPosition = ELDETEC.Mathf.Approach(out is_finished, slotPoses[i], currStockArray[i].transform.localPosition, UnityEngine.Mathf.Min(60.0f * Time.deltaTime, 0.3f), 5f);
				is_all_finished &= is_finished;
			}
		}

		if(is_all_finished) 
		{
			// Gaps are closed one at a time: the array is compacted and one new block is added at
			// the last slot, and arranging continues next frame until no slot is empty.
			if(hasEmpty()) 
			{
				arrangeArray();
				AddOneBlock();
			}
			else 
			{
				// State is saved only once the row is full and every block has reached its slot.
				GameSceneManager.Instance.SaveCurrentState();
				CalcPurchasableState();
				changeState( EState.idle );
			}
		}
	}

	public void CalcPurchasableState()
	{
		// One flag per city resource (indexes 0 to 2 cast to ECityRes); a resource blinks when any
		// displayed block lacks enough of it, and the hidden fourth block is ignored.
		bool[] is_purchasables = new bool[3];
		for (int i = 0; i < 3; ++i)
		{
			is_purchasables[i] = true;
		}


		for(var i =0; i < currStockArray.Length; ++i)
		{
			var ctrl = currStockArray[i];
			if(ctrl != null && IsDisplayed(i))
			{
				for (int j = 0; j < 3; ++j)
				{
					if(!ctrl.IsEnoughRes((ECityRes)j))
					{
						is_purchasables[j] = false;
					}
				}
			}
		}
		
		for (int i = 0; i < 3; ++i)
		{
			CityResources.Instance.SetEnableBlink((ECityRes)i, !is_purchasables[i]);
		}
	}

	private void updateSupply()
	{
		if(stateCounter==0) 
		{
			touchBlocker.SetActive(true);
		}

		// Supply lasts a single frame: it rotates the row by one and leaves the movement to
		// arrange.
		RemoveOneBlock();
		shiftArray();
		AddOneBlock();

		changeState(EState.arrange);
	}

	private bool hasEmpty() 
	{
		for(var i =0; i < currStockArray.Length; ++i) 
		{
			if(	currStockArray[i] == null) 
			{
				return true;
			}
		}
		return false;
	}

	/** Public method */ 

	public void SetBlocksRaycasts(bool b)
	{
		canvasGroup.blocksRaycasts = b;
	}

	public void Clear()
	{
		if(currStockArray != null) 
		{
			for(int i = 0; i < currStockArray.Length; ++ i) 
			{
				if(currStockArray[i] != null) 
				{
					Object.Destroy(currStockArray[i].gameObject);
				}
			}
		}
		// After Clear the row is null, so create must run again before any method that reads it.
		currStockArray = null;

		SetBlocksRaycasts(true);
	}
	public void create(GameFieldController game_field, int[] type_indexes = null)
	{
		gameField = game_field;

		var width = contentTransform.GetComponent<RectTransform>().rect.width;
		// With a content width of 800 the unit is 200, slot 0 sits at x = -300, slots are at -300,
		// -100, 100 and 300, all at y = -80, and the next cover becomes 130 wide.
		stockUnitSize = width / cNumStock;

		// Change next cover size
		var size = nextCoverTransform.sizeDelta;
		size.x = stockUnitSize - 70.0f;
		nextCoverTransform.sizeDelta = size;

		slotPoses = new Vector3[cNumStock];
		currStockArray = new BlockController[cNumStock];

		startLocationX = -(stockUnitSize/2.0f) * (cNumStock-1);

		for (var i = 0; i < cNumStock; i++) {

			var slot_loc_x = startLocationX + stockUnitSize * (i%cNumStock);
			var slot_loc_y = startLocationY;
			slotPoses[i] = new Vector3(slot_loc_x, slot_loc_y, 0);

			var instance = Object.Instantiate(blockPrehab);
			var ctrl = instance.GetComponent<BlockController>();

			var type_index = 0;

			// A given type_indexes must hold at least four entries; without it, types come from
			// the bag.
			if(type_indexes == null) 
			{
				type_index = getRandomTypeIndex();
			}
			else 
			{
				type_index = type_indexes[i];
			}

			var level_index = 0;

			ctrl.Create(type_index, level_index);
			instance.transform.SetParent(contentTransform);
			// Taking the cover's sibling index puts the block just before the cover, so the cover
			// draws over it.
			instance.transform.SetSiblingIndex(nextCoverTransform.GetSiblingIndex());

			ctrl.CachedTransform.localScale = BlockStructure.shrinkScale * Vector3.one;
			
			ctrl.SetGameFieldController(game_field);
			ctrl.SetStockFieldController(this);

			instance.transform.localPosition = slotPoses[i];
			
			ctrl.SetRandomTypeAndLevel();

			currStockArray[i] = ctrl;
		}
	}

	/* GameFieldから戻ってきたときの生成 */
	public void CreateForBack(GameFieldController game_field, int[] type_indexes = null)
	{
		create(game_field, type_indexes);
	}
	/// <summary>
	/// Same as CreateForBack, plus the staggered entrance from Show.
	/// </summary>
	public void Create(GameFieldController game_field, int[] type_indexes = null)
	{
		create(game_field, type_indexes);
		Show();
	}
	
	public void ExchangeAll() 
	{
		// Four rounds of remove, shift and add replace every block; arrange then animates them
		// into place.
		for(int i = 0; i < cNumStock; ++ i) 
		{
			RemoveOneBlock();
			shiftArray();
			AddOneBlock();
		}
		changeState(EState.arrange);
	}

	public void Show()
	{
		for (int i = 0; i < currStockArray.Length; ++i) 
		{
			BlockController ctrl = currStockArray [i];
			if (ctrl != null) 
			{
				// Each block starts at zero scale and is passed 0.5, 0.65, 0.8 and 0.95 by slot,
				// so the blocks appear one after another.
				ctrl.CachedTransform.localScale = Vector3.zero;
				ctrl.LazyShrink(i * 0.15f + 0.5f);
			}
		}
	}
	

	public int GetMinBlockSize()
	{
		// maxBlockSize + 1 is returned when no displayed block is purchasable, which callers can
		// tell apart from any real block size.
		int min_block_size = BlockStructure.maxBlockSize + 1;
		for (int i = 0; i < currStockArray.Length; ++i) 
		{
			if (IsDisplayed(i))
			{
				BlockController ctrl = currStockArray[i];
				if (ctrl != null && ctrl.IsPurchasable)
				{
                    min_block_size = UnityEngine.Mathf.Min(min_block_size, currStockArray[i].Units.Count);
				}
			}
		}
		return min_block_size;
	}

	[ContextMenu("RemoveOneBlock")]
	public void RemoveOneBlock()
	{
		// Only slot 0 is removed; the gap is left for shiftArray or arrangeArray to close.
		var ctrl = currStockArray[0];
		if(ctrl != null) 
		{
			RemoveStockedBlock(ctrl);
			Destroy(ctrl.gameObject);
		}
	}

	[ContextMenu("AddOneBlock")]
	public void AddOneBlock()
	{
		var instance = Object.Instantiate(blockPrehab);
		var ctrl = instance.GetComponent<BlockController>();

		var type_index = getRandomTypeIndex();
		var level_index = 0;

		ctrl.Create(type_index, level_index);

		instance.transform.SetParent(contentTransform);
		instance.transform.SetSiblingIndex(nextCoverTransform.GetSiblingIndex());

		// Set scale because of lazy shrink
		ctrl.CachedTransform.localScale = Vector3.zero;
		ctrl.SetGameFieldController(gameField);
		ctrl.SetStockFieldController(this);

		instance.transform.localPosition = slotPoses[cNumStock-1];
		// The new block always goes to the last slot and overwrites whatever is there, so callers
		// shift or compact first.
		currStockArray[currStockArray.Length-1] = ctrl;
		ctrl.Shrink();
		
		ctrl.SetRandomTypeAndLevel();
	}
	private int getRandomTypeIndex()
	{
		if(randomTypeWorkIndex == 0) 
		{
			Utils.Shuffle(ref randomTypeWorkArray);
		}
		var result = randomTypeWorkArray[randomTypeWorkIndex];
		randomTypeWorkIndex = (randomTypeWorkIndex+1)%cRandomTypeWorkArraySize;
		return result;
	}
	/// ランダムタイプのワークを設定する。
	public void SetRandomTypeWorkArray(int[] array)
	{
		// Copies into the existing nine-element bag; a longer array throws, and a shorter one
		// replaces only the leading entries.
		array.CopyTo(randomTypeWorkArray, 0);
	}
	public void RemoveStockedBlock(BlockController bctrl)
	{
		for(int i = 0; i < currStockArray.Length; i++)
		{
			// Every slot holding this block is cleared; the gap stays until arrange compacts the
			// row.
			if(currStockArray[i] == bctrl) 
			{
				currStockArray[i] = null;
			}
		}
	}
	
	public void RequestArrange()
	{
		changeState(EState.arrange);
	}

	public bool IsContains(BlockController bctrl)
	{
		for(int i = 0; i < currStockArray.Length; i++)
		{
			if(currStockArray[i] == bctrl) 
			{
				return true;
			}
		}
		return false;
	}

	protected int calcTargetIndex(BlockController bctrl)
	{
		// Picks the slot whose centre is nearest the block's local x. With unit 200 and slot 0 at
		// -300, x = 50 gives ceil((50 + 300 - 100) / 200) = ceil(1.25) = 2, and x = -250 gives
		// ceil(-0.25) = 0; the result is clamped to 0 to 3.
		return UnityEngine.Mathf.Min(UnityEngine.Mathf.Clamp((int)UnityEngine.Mathf.Ceil((bctrl.GetLocalPostion().x - startLocationX- stockUnitSize/2.0f) / stockUnitSize) % cNumStock, 0,cNumStock-1), cNumStock-1);
	}
	
	protected int arrangeArray()
	{
		// Moves blocks toward slot 0 and returns the number of gaps; for example [A, null, B, C]
		// becomes [A, B, C, null] and returns 1.
		int empty_count = 0;
		for(int i = 0; i < currStockArray.Length; i++)
		{
			while(i + empty_count < currStockArray.Length && currStockArray[i + empty_count] == null)
			{
				++empty_count;
			}

			if(i + empty_count < currStockArray.Length) 
			{
				currStockArray[i] = currStockArray[i + empty_count];
			}
			else 
			{
				currStockArray[i] = null;
			}
		}
		
		return empty_count;
	}

	[ContextMenu("ShiftArray")]
	public void ShiftArray()
	{
		shiftArray();
	}
	
	protected void shiftArray()
	{
		for(int i = 1; i < currStockArray.Length; ++i)
		{
			currStockArray[i-1] = currStockArray[i];
		}
		currStockArray[currStockArray.Length-1] = null;
	}

	protected void shiftTargetIndex(BlockController bctrl, int insert_index)
	{
		var empty_count = arrangeArray();

		// Entries from insert_index onward move one slot right, and the last one is overwritten.
		// The insert index is then limited to the live block count before the block is stored.
		for(int i = currStockArray.Length - 2; i >= 0; i--)
		{
			if(i >= insert_index) 
			{
				currStockArray[i+1] = currStockArray[i];
			}
		}

		insert_index = UnityEngine.Mathf.Min(currStockArray.Length - empty_count, insert_index);

		currStockArray[insert_index] = bctrl;
	}

	public void RequestSupply()
	{
		changeState(EState.supply);
	}

	public bool Drop(BlockController bctrl)
	{
		// The block's world x and y are tested as a screen point against this field's rect; on
		// false the block is left untouched.
		if(RectTransformUtility.RectangleContainsScreenPoint(
				GetComponent<RectTransform>(), 
				new Vector2(bctrl.CachedTransform.position.x, bctrl.CachedTransform.position.y)))
		{
			drop(bctrl);
			return true;
		}

		return false;
	}

	private void drop(BlockController bctrl)
	{
		bctrl.CachedTransform.SetParent(contentTransform);

		// A block already in the row keeps its slot; only a block from elsewhere is inserted at
		// the slot under it.
		if(!IsContains(bctrl)) 
		{
			var index = calcTargetIndex(bctrl);
			shiftTargetIndex(bctrl, index);
		}

		bctrl.Shrink();
	}

	public bool IsPurchasable()
	{
		// Only the three displayed slots count.
		for(int i = 0; i < currStockArray.Length; ++i)
		{
			var ctrl = currStockArray[i];
			if(ctrl != null && IsDisplayed(i) && ctrl.IsPurchasable)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsNextPurchasable()
	{
		// Reads the hidden fourth block. The last slot is filled whenever the row has settled,
		// since arrange only moves to idle with no gaps.
		return currStockArray[currStockArray.Length-1].IsPurchasable;
	}
	
	public int GetNextSize()
	{
		return currStockArray[currStockArray.Length-1].Units.Count;
	}

	// is display from left 
	public bool IsDisplayed(int index)
	{
		// Slots 0 to 2 are shown; slot 3 is the next block under the cover.
		return 0 <= index && index < cNumStock-1;
	}

	public virtual void OnDrop(PointerEventData eventData)
	{
		Debug.Log("OnDrop to stock");

		// Only acts while some block is being dragged; Drop then decides from the block's
		// position.
		if (BlockController.blockBeginDragged)
		{
			BlockController bctrl = BlockController.blockBeginDragged.GetComponent<BlockController>();
			Drop(bctrl);
		}
	}

	[ContextMenu("Dump Stock Block Array")]
	public void DumpCurrStockBlockArray()
	{
		string dumpstr = "";
		for (int i = 0; i < currStockArray.Length; i++)
		{
			string objname = "";
			BlockController blockctrl = currStockArray[i];
			if (blockctrl == null)
			{
				objname = "null";
			}
			else
			{
				objname = blockctrl.gameObject.name;
			}
			dumpstr += i.ToString() + " : " + objname;
			if (blockctrl != null)
			{
				dumpstr += ", costs: " + blockctrl.Costs[0].ToString() + "," +
					blockctrl.Costs[1].ToString() + "," + 
					blockctrl.Costs[2].ToString();
			}
			dumpstr += "\n";
		}
		Debug.Log(dumpstr);
	}
}
