/*
 * Drives one draggable block made of one or more unit pieces. It builds the units from the
 * BlockStructure tables, lays them out and rotates them, and prices them from the purchase cost
 * table. It also moves the block through a drag-and-drop cycle between the stock area and the game
 * field. Update runs a small state machine whose changes are requested through nextState and
 * applied at the start of the next frame. A drag pays the cost when it begins and refunds it when
 * the block goes back where it started; crane mode skips both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using ELDETEC;
using Mathf = UnityEngine.Mathf;

[RequireComponent(typeof(CanvasGroup))]
public class BlockController : MonoBehaviour, 
	IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler {
	/// <summary>
	/// Length in seconds of both the expand and the shrink animation; the shrink coroutine reuses
	/// this value.
	/// </summary>
	[SerializeField] protected float expandDuration = 1.0f;
	[SerializeField] protected GameObject blockUnitPrehab;
	[SerializeField] protected AnimationCurve animationCurve;

	protected float expandCounter;
	protected float shrinkCounter;
	/// <summary>
	/// Holds the single running scale coroutine, so Shrink and Expand can stop it before starting
	/// another; the coroutines set it back to null when they finish.
	/// </summary>
	protected Coroutine scaleCoroutine;
	[SerializeField] protected GameObject rotateObj;

	protected enum EState {
		idle,
		drag,
		rotate,
		dead,
	}
	protected static float cRotDuration = 0.1f;
	/// <summary>
	/// Edge length of one grid cell in local units; every unit offset and centre offset is a grid
	/// coordinate multiplied by this.
	/// </summary>
	public static readonly float cSize = 250.0f;

	protected int typeIndex;
	protected int rotIndex;
	protected CanvasGroup blocksCanvasGroup;
	protected List<BlockUnitController> units = new List<BlockUnitController>();
	public List<BlockUnitController> Units { get { return units; } }
	/// <summary>
	/// The anchor is always the first unit in the list; updateRotation's IsAnchor flag and
	/// SolveSlotIndexesFromAnchor both rely on units[0].
	/// </summary>
	public BlockUnitController AnchorUnit { get { return units [0]; } }
	public int TypeIndex { get { return typeIndex; } }
	public int RotIndex { get { return rotIndex; } }

	public bool IsPurchasable { get; set; }
	/// <summary>
	/// One entry per city resource, filled by calcCost and used by PayCost, PayBackCost,
	/// IsEnoughRes and the cost texts.
	/// </summary>
	protected int[] costs = new int[3];
	[SerializeField] protected CanvasGroup costsCanvasGroup;
	[SerializeField] protected Text[] costTexts;
	[SerializeField] protected Image[] costIcons;
	protected bool[] isBlink = new bool[3];

	/// <summary>
	/// Shared by every block and set only while one is being dragged, so idle blocks can tell
	/// whether they are the dragged one.
	/// </summary>
	public static GameObject blockBeginDragged;
	private CanvasGroup canvasGroup;
	private Vector3 startPosition;
	private Transform startParent;

	protected Transform cachedTransform;
	public bool IsMoved { get; set; }
	public int[] Costs { get { return costs; } } 
	public Transform CachedTransform {
		get { return cachedTransform; }
	}

	/// <summary>
	/// Lifts the block above the pointer while dragging; OnDrag converts it through the block's own
	/// transform, so the lift scales with the block.
	/// </summary>
	private static readonly Vector3 grabPosOffset = new Vector3 (0, 150.0f, 0);
	protected Transform centerOffsetTransform;
	protected Transform blockRotateTransform;

	private Transform dragRootTransform;

	public bool IsEnableSe { get; set; }

	public bool IsScaling()
	{
		return isExpanding || isShrinking;
	}
	public Vector3 GetLocalPostion()
	{
		return cachedTransform.localPosition;
	}
	private GameFieldController gameField;
	private StockFieldController stockField;


	[SerializeField] private GameObject raycastExtender;

	protected EState state;
	protected EState nextState;
	/// <summary>
	/// Frames and seconds spent in the current state; Update resets both to zero on the frame a new
	/// state takes effect.
	/// </summary>
	protected int stateCounter;
	protected float stateTimer;
	protected bool isExpanding;
	protected bool isShrinking;

	/// <summary>
	/// Only records the request; the switch happens at the top of the next Update, so the current
	/// frame keeps running the old state.
	/// </summary>
	private void changeState (EState next_state)
	{
		nextState = next_state;
	}

	/// <summary>
	/// Also hands the field to every unit that already exists, so units built before this call
	/// still get a field.
	/// </summary>
	public void SetGameFieldController (GameFieldController game_field)
	{
		gameField = game_field;
		for (int i = 0; i < Units.Count; i++) {
			Units [i].SetGameField (gameField);
		}

	}
	public void SetStockFieldController (StockFieldController stock_field)
	{
		stockField = stock_field;
	}
	/// <summary>
	/// Matches on the first two entries only; returns false for a block with no units.
	/// </summary>
	public bool IsContainSlotIndex (int[] slot_index)
	{
		foreach (var unit in units) {
			if (slot_index [0] == unit.SlotIndex [0] && slot_index [1] == unit.SlotIndex [1]) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Any units list from serialization is replaced with an empty one; the create methods fill it.
	/// The rotate button stays hidden until Create(type, rot) builds a rotatable type.
	/// </summary>
	private void Awake ()
	{
		stateCounter = 0;
		stateTimer = 0.0f;
		state = EState.idle;
		nextState = EState.idle;

		IsEnableSe = true;

		cachedTransform = transform;

		units = new List<BlockUnitController> ();
		canvasGroup = GetComponent<CanvasGroup> ();
		rotateObj.SetActive (false);
	}

	void Start ()
	{
		findDragRootTransform ();
	}


	/// <summary>
	/// Picks the drag root that shares a parent with the game field, so gameField must already be
	/// set; Create(u, gf) calls this right after setting it. The assert fires if no root matches.
	/// </summary>
	private void findDragRootTransform ()
	{
		GameObject [] roots = GameObject.FindGameObjectsWithTag (Tags.blockDragRoot);
		foreach (var root_obj in roots) {
			if (gameField.transform.parent == root_obj.transform.parent) {
				dragRootTransform = root_obj.transform;
			} 
		}
		Debug.Assert (dragRootTransform != null);
	}

	public void CalcCost ()
	{
		calcCost ();
	}

	/// <summary>
	/// Sums the table entry for each unit's type, level and resource, then scales blocks of more
	/// than one unit by 0.7 rounded up. Example: costs of 6 and 5 give 11, and Ceil(7.7) makes 8; a
	/// single unit costing 6 stays 6.
	/// </summary>
	private void calcCost ()
	{
		clearCosts ();

		int i;
		for (i = 0; i < units.Count; i++) {
			int type_index = (int)units [i].BlockType;
			int lv = units [i].Level;
			int[][][] cost_table = GameVariables.Instance.PurchaseCostTable;
			for (int k = 0; k < (int)ECityRes.num; k++) {
				costs [k] += cost_table [type_index] [lv] [k];
			}
		}
		if (units.Count != 1) {
			for (int k = 0; k < (int)ECityRes.num; k++) {
				// 2連のときは普通に 0.7 倍
				costs [k] = (int)Mathf.Ceil (costs [k] * 0.7f);
			}
		}
		updateCostTexts ();
		CalcPurchasable ();

	}

	/// <summary>
	/// The counter and timer advance first, then reset to zero if a state change is pending, so a
	/// new state starts at counter 0 on its first frame.
	/// </summary>
	void Update ()
	{
		stateCounter++;
		stateTimer += Time.deltaTime;

		if (state != nextState) {
			state = nextState;
			stateCounter = 0;
			stateTimer = 0.0f;
		}
		switch (state) {
		case EState.idle:
			updateIdle ();
			break;
		case EState.dead:
			updateDead ();
			break;
		case EState.rotate:
			updateRotate ();
			break;
		}
		// Advances by the fixed step, not the frame time, once per rendered frame.
		protecteChatteringCounter -= Time.fixedDeltaTime;
	}

	/// <summary>
	/// The dragged block is skipped because its cost was already paid at drag start; checking it
	/// against the reduced resources could grey it out and stop its raycasts mid-drag.
	/// </summary>
	private void updateIdle ()
	{
		if (blockBeginDragged != gameObject) {
			CalcPurchasable ();
			blink ();
		}
	}

	/// <summary>
	/// Acts on the thirty-first frame in the dead state, counting the entry frame as 0. It removes
	/// the block from the stock, asks the stock for a new one and destroys this object.
	/// </summary>
	private void updateDead ()
	{
		if (stateCounter == 30) {
			stockField.RemoveStockedBlock (this);
			stockField.AddOneBlock ();
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Plays a quarter turn over cRotDuration. Example: 0.05 s in gives moment 0.5 and an angle of
	/// -45 degrees. On completion the rotation index advances, the units are laid out for it, and
	/// the visual rotation is reset, so the turn is carried by the layout and not by the transform.
	/// </summary>
	private void updateRotate ()
	{
		float moment = stateTimer / cRotDuration;
		if (moment >= 1.0f) {
			rotIndex = (rotIndex + 1) % BlockStructure.numRot;
			updateRotation ();
			blockRotateTransform.localRotation = Quaternion.identity;
			changeState (EState.idle);
		} else {
			float angle = Mathf.Lerp (0.0f, -90.0f, moment);
			blockRotateTransform.localRotation = Quaternion.Euler (0, 0, angle);


		}
	}

	private void updateDrop ()
	{
	}

	public void BackToStartPosition ()
	{
		backToStartPosition ();
		changeState (EState.idle);
	}

	/// <summary>
	/// Both start checks read the tag of the parent recorded at drag start; they return false when
	/// no drag has recorded one.
	/// </summary>
	private bool isStartIsStock ()
	{
		if (startParent == null) {
			return false;
		} 
		return startParent.gameObject.tag == Tags.stockSlot;
	}

	private bool isStartIsGameField ()
	{
		if (startParent == null) {
			return false;
		} 
		return startParent.gameObject.tag == Tags.gameField;
	}

	/// <summary>
	/// Restores the position and parent from drag start. A stock start re-drops the block into the
	/// stock and shrinks it. A field start re-adds it to the field and, in crane mode, returns
	/// control to the crane.
	/// </summary>
	private void backToStartPosition ()
	{
		cachedTransform.position = startPosition;
		cachedTransform.SetParent (startParent);

		if (isStartIsStock ()) {
			TryToDropOnStock ();
			Shrink ();
		} else if (isStartIsGameField ()) {
			// từ GamseField -> GamseField 
			bool is_crane_mode = isCraneMode ();
			gameField.AddDropBlock (this);
			SetEnableShadow (false);
			if (is_crane_mode) {
				GameSceneManager.Instance.GoToCrane ();
			}
		}
		costsCanvasGroup.gameObject.SetActive (true);

		changeState (EState.idle);
	}

	/// <summary>
	/// Also refunds the cost paid at drag start, except in crane mode where nothing was paid, and
	/// plays the return sound.
	/// </summary>
	private void backToStartPositionAndMore ()
	{
		backToStartPosition ();
		if (!isCraneMode ()) {
			PayBackCost ();
		}
		if (IsEnableSe) {
			SoundManager.Instance.PlaySe ("return");
		}

	}

	/// <summary>
	/// Subtracts the cost of each resource; PayBackCost adds the same amounts back, so the two
	/// cancel only if costs are unchanged in between.
	/// </summary>
	public void PayCost ()
	{
		for (int i = 0; i < (int)ECityRes.num; i++) {
			CityResources.Instance.Add ((ECityRes)i, -costs [i]);
		}
	}

	public void PayBackCost ()
	{
		for (int i = 0; i < (int)ECityRes.num; i++) {
			CityResources.Instance.Add ((ECityRes)i, costs [i]);
		}
	}

	public void SetEnableShadow (bool enable)
	{
		for (int i = 0; i < units.Count; i++) {
			units [i].SetEnableShadow (enable);
		}

	}

	/// <summary>
	/// Wraps an existing unit as a single-unit block of type 0 at that unit's world position. Its
	/// costs are cleared to zero rather than computed, and its drag root is found immediately
	/// instead of in Start.
	/// </summary>
	public void Create (BlockUnitController u, GameFieldController gf)
	{
		typeIndex = 0;
		rotIndex = 0;

		Transform parent = u.CachedTransform.parent;
		cachedTransform.SetParent (parent);
		cachedTransform.position = u.position;
		cachedTransform.localScale = Vector3.one;

		create (u);
		gameObject.name = createName ();
		Debug.Log ("Create : " + parent.name);

		SetGameFieldController (gf);
		findDragRootTransform ();
	}

	/// <summary>
	/// Builds every unit from the structure table and then applies rot_index through
	/// updateRotation. Only non-zero types get the rotate button.
	/// </summary>
	public void Create (int type_index, int rot_index)
	{
		typeIndex = type_index;
		rotIndex = rot_index;

		create ();
		gameObject.name = createName ();
		updateRotation ();
		if (type_index != 0) {
			rotateObj.SetActive (true);
		}
	}

	/// <summary>
	/// Example: type 2 with two house units gives "2_house_house".
	/// </summary>
	protected string createName ()
	{
		string str = "";
		str += TypeIndex.ToString ();
		foreach (var unit in Units) {
			str += "_" + unit.BlockType.ToString ();
		}
		return str;
	}

	/// <summary>
	/// Builds the hierarchy block → rotate pivot → centre offset → units. The pivot carries the
	/// rotation animation, and the offset moves the shape so the pivot sits on its centre.
	/// </summary>
	protected void create (BlockUnitController ctrl)
	{
		GameObject centerOffsetObj = new GameObject ();
		GameObject blockRotateObj = new GameObject ();

		blockRotateTransform = blockRotateObj.transform;
		blockRotateTransform.SetParent (cachedTransform);
		blockRotateTransform.localPosition = Vector3.zero;
		blockRotateTransform.localScale = Vector3.one;

		centerOffsetTransform = centerOffsetObj.transform;
		centerOffsetTransform.SetParent (blockRotateTransform);
		centerOffsetTransform.localPosition = Vector3.zero;
		centerOffsetTransform.localScale = Vector3.one;

		blocksCanvasGroup = centerOffsetObj.AddComponent<CanvasGroup> ();

		units.Add (ctrl);
		ctrl.SetBlockController (this);
		ctrl.CachedTransform.SetParent (centerOffsetTransform);
		ctrl.CachedTransform.localPosition = Vector3.zero;
		ctrl.CachedTransform.localScale = Vector3.one;
		centerOffsetTransform.localPosition = BlockStructure.centers [typeIndex] * cSize;

		clearCosts ();
		updateCostTexts ();
		CalcPurchasable ();
	}

	/// <summary>
	/// Reads the structure table for rotation 0, row size * typeIndex + x and column y. Each
	/// non-zero entry spawns a house unit at level 0, and the cost is computed at the end.
	/// </summary>
	protected void create ()
	{
		GameObject centerOffsetObj = new GameObject ();
		GameObject blockRotateObj = new GameObject ();

		blockRotateTransform = blockRotateObj.transform;
		blockRotateTransform.SetParent (cachedTransform);
		blockRotateTransform.localPosition = Vector3.zero;
		blockRotateTransform.localScale = Vector3.one;

		centerOffsetTransform = centerOffsetObj.transform;
		centerOffsetTransform.SetParent (blockRotateTransform);
		centerOffsetTransform.localPosition = Vector3.zero;
		centerOffsetTransform.localScale = Vector3.one;

		blocksCanvasGroup = centerOffsetObj.AddComponent<CanvasGroup> ();

		int unit_index = 0;
		for (int y = 0; y < BlockStructure.size; y++) {
			for (int x = 0; x < BlockStructure.size; x++) {

				int pos_y = BlockStructure.size * typeIndex + x;
				int pos_x = y;
				int block_unit_index = BlockStructure.blocks [pos_y, pos_x];
				if (block_unit_index != 0) {
					GameObject block_unit_obj = Instantiate (blockUnitPrehab); 
					BlockUnitController ctrl = block_unit_obj.GetComponent<BlockUnitController> ();
					unit_index++;
					ctrl.SetBlockController (this);
					ctrl.Set (EBlockType.house, 0);
					block_unit_obj.transform.SetParent (centerOffsetTransform);
					// The arguments are passed as (y, x), so the unit lands at ((x - 2) * cSize,
					// (2 - y) * cSize). Example: y 0 and x 2 give (0, 500), the cell directly
					// above the grid centre.
					block_unit_obj.transform.localPosition = getUnitBasePos (y, x);
					block_unit_obj.transform.localScale = Vector3.one;
					units.Add (ctrl);
				}
			}
		}
		centerOffsetTransform.localPosition = BlockStructure.centers [typeIndex] * cSize;

		calcCost ();
	}

	protected void clearCosts ()
	{
		for (int i = 0; i < (int)ECityRes.num; i++) {
			costs [i] = 0;
			isBlink [i] = false;
		}
	}

	protected void updateCostTexts ()
	{
		for (int i = 0; i < (int)ECityRes.num; i++) {
			costTexts [i].text = costs [i].ToString ();
		}
	}

	public bool IsEnoughRes (ECityRes r)
	{
		return costs [(int)r] <= CityResources.Instance.GetResAmount (r);
	}

	/// <summary>
	/// Every resource must be affordable. Otherwise the pieces fade to 0.3 alpha and the block
	/// stops taking raycasts, so it cannot be clicked or dragged.
	/// </summary>
	public void CalcPurchasable ()
	{
		bool is_enough = true;
		for (int i = 0; i < (int)ECityRes.num; i++) {

			is_enough &= IsEnoughRes ((ECityRes)i);
		}

		if (is_enough) {
			blocksCanvasGroup.alpha = 1.0f;
			canvasGroup.blocksRaycasts = true;
			IsPurchasable = true;
		} else {
			blocksCanvasGroup.alpha = 0.3f;
			canvasGroup.blocksRaycasts = false;
			IsPurchasable = false;
		}
	}

	protected Vector3 getUnitBasePos (int x_index, int y_index)
	{
		float x = (2-x_index) * cSize;
		float y = (y_index - 2) * cSize;

		return new Vector3 (y, x, 0.0f);
	}

	private void clearAnchor ()
	{
		for (int i = 0; i < units.Count; i++) {
			units [i].IsAnchor = false;
		}
	}

	private void rotate ()
	{
		changeState (EState.rotate);
		SoundManager.Instance.PlaySe ("rotateNew");
	}

	/// <summary>
	/// Walks the rows of this type and the columns of this rotation. A non-zero entry is a 1-based
	/// index into units, which moves that unit to the cell, records its grid index and sets its
	/// draw order. The first entry found in row order becomes the anchor.
	/// </summary>
	private void updateRotation ()
	{
		clearAnchor ();
		int unit_num = 0;
		for (int y = 0; y < BlockStructure.size; y++) {
			for (int x = 0; x < BlockStructure.size; x++) {
				int pos_x = BlockStructure.size * rotIndex + x;
				int pos_y = BlockStructure.size * typeIndex + y;
				int block_unit_index = BlockStructure.blocks [pos_y, pos_x];
				if (block_unit_index != 0) {
					float tmp_y = (2 - y) * cSize;
					float tmp_x = (x - 2) * cSize;
					Vector3 local_pos = new Vector3 (tmp_x, tmp_y, 0);

					// anchorはindexが0のピースに設定する
					bool is_anchor = unit_num == 0 ? true : false;

					BlockUnitController unit = units [block_unit_index - 1];
					unit.IsAnchor = is_anchor;
					unit.transform.localPosition = local_pos;
					unit.StructureGridIndex = new int[]{x,y};
					unit.CachedTransform.SetSiblingIndex (unit_num);
					unit_num++;
				}
			}
		}
		// Turns the type's centre by -90 degrees per rotation step. Example: rotIndex 1 gives
		// vertical (0, 1) and horizontal (-1, 0), so a centre of (1, 0) becomes (0, -1), the
		// clockwise quarter turn of the shape.
		float angle = -Mathf.PI * 0.5f * rotIndex;
		Vector3 vertical = new Vector3 (Mathf.Cos (angle), -Mathf.Sin (angle), 0);
		Vector3 horizontal = new Vector3 (Mathf.Sin (angle), Mathf.Cos (angle), 0);
		Vector3 rot_center_offset = Vector3.zero;
		rot_center_offset.x = Vector3.Dot ( BlockStructure.centers [typeIndex], vertical);
		if (rotIndex / BlockStructure.numRot > 0) {
			rot_center_offset.x *= -1;
		}
		rot_center_offset.y = Vector3.Dot ( BlockStructure.centers [typeIndex], horizontal);
		centerOffsetTransform.localPosition = rot_center_offset * cSize;
		applyUnitSprite ();

	}

	/// <summary>
	/// Each unit gets an independent random type and level, so the name, cost and sprites are all
	/// rebuilt afterwards.
	/// </summary>
	public void SetRandomTypeAndLevel ()
	{
		for (int i = 0; i < Units.Count; i++) {
			Tuple<EBlockType, int> tuple = BlockRandomRate.GetRandom ();
			Units [i].Set (tuple.Item1, tuple.Item2);

			Units [i].SetGameField (gameField);
		}

		gameObject.name = createName ();
		calcCost ();
		applyUnitSprite ();
	}

	public void ApplyUnitSprite ()
	{
		applyUnitSprite ();
	}
	/// <summary>
	/// Only the first two units are linked. When they share a type, each is given the other as its
	/// neighbour on the side set by rotIndex, so their base sprites can join; single-unit blocks
	/// are left alone.
	/// </summary>
	private void applyUnitSprite ()
	{
		if (units.Count > 1) {
			units [0].ClearNeighbors ();
			units [1].ClearNeighbors ();
			if (units [0].BlockType == units [1].BlockType) {
				switch (rotIndex) {
				case 0:
					units [0].SetNeighbor (ETBLR.top, units [1]);
					units [1].SetNeighbor (ETBLR.bottom, units [0]);
					break;
				case 1:
					units [0].SetNeighbor (ETBLR.right, units [1]);
					units [1].SetNeighbor (ETBLR.left, units [0]);
					break;
				case 2:
					units [0].SetNeighbor (ETBLR.bottom, units [1]);
					units [1].SetNeighbor (ETBLR.top, units [0]);
					break;
				case 3:
					units [0].SetNeighbor (ETBLR.left, units [1]);
					units [1].SetNeighbor (ETBLR.right, units [0]);
					break;
				}
			}
			units [0].ApplyBaseSprite ();
			units [1].ApplyBaseSprite ();
		}
	}

	/// <summary>
	/// Derives each unit's slot from the anchor's slot plus the grid offset between them. Example:
	/// anchor slot (3, 4) at grid (2, 2) and a unit at grid (2, 3) give slot (3, 5).
	/// </summary>
	public void SolveSlotIndexesFromAnchor ()
	{
		BlockUnitController anchor = units [0];
		for (int i = 1; i < units.Count; i++) {
			BlockUnitController unit = units [i];
			int x_diff = unit.StructureGridIndex [0] - anchor.StructureGridIndex [0];
			int y_diff = unit.StructureGridIndex [1] - anchor.StructureGridIndex [1];
			int x = anchor.SlotIndex [0] + x_diff;
			int y = anchor.SlotIndex [1] + y_diff;
			unit.SlotIndex = new int[]{ x, y };
		}
	}

	/// <summary>
	/// Invoke calls Shrink by name after lazy_time seconds, so renaming Shrink breaks this call
	/// silently.
	/// </summary>
	public void LazyShrink (float lazy_time)
	{
		Invoke ("Shrink", lazy_time);
	}

	/// <summary>
	/// The raycast extender is scaled by the inverse of the shrink scale, so it keeps its on-screen
	/// size and stays easy to grab while the block is small.
	/// </summary>
	public void Shrink ()
	{
		if (scaleCoroutine != null) {
			StopCoroutine (scaleCoroutine);
		}
		isShrinking = true;
		isExpanding = false;

		if (IsEnableSe) {
			SoundManager.Instance.PlaySe ("MusicIsVFRPop03PyuDown"); 
		}

		SetEnableRaycastExtender (true);
		raycastExtender.transform.localScale = Vector3.one / BlockStructure.shrinkScale;
		scaleCoroutine = StartCoroutine (shrinkCoroutine ());
	}

	public void Expand ()
	{
		if (scaleCoroutine != null) {
			StopCoroutine (scaleCoroutine);
		}
		isExpanding = true;
		isShrinking = false;

		if (IsEnableSe) {
			SoundManager.Instance.PlaySe ("MusicIsVFRPop03Pyu"); 
		}

		SetEnableRaycastExtender (false);
		scaleCoroutine = StartCoroutine (expandCoroutine ());
	}

	/// <summary>
	/// When the block is already at full size it restarts from 0.85, so the pop still plays. t runs
	/// from 0 towards 1 through the animation curve, and the final scale is snapped exactly once
	/// the time runs out.
	/// </summary>
	IEnumerator expandCoroutine ()
	{
		expandCounter = expandDuration;
		Vector3 start_scale = cachedTransform.localScale;
		Vector3 target_scale = Vector3.one;
		if (start_scale == target_scale) {
			start_scale *= 0.85f;
		}
		while (expandCounter > 0.0f) {
			float t = (expandDuration - expandCounter) / expandDuration;
			float a = animationCurve.Evaluate (t);
			Vector3 scale = ELDETEC.Mathf.Lerp (start_scale, target_scale, a);
			cachedTransform.localScale = scale;
			expandCounter -= Time.deltaTime;
			yield return null;
		}
		cachedTransform.localScale = target_scale;
		isExpanding = false;
		scaleCoroutine = null;
	}

	/// <summary>
	/// Starts from whatever scale the block has, so shrinking partway through an expand continues
	/// smoothly.
	/// </summary>
	IEnumerator shrinkCoroutine ()
	{
		shrinkCounter = expandDuration;
		Vector3 target_scale = BlockStructure.shrinkScale * Vector3.one;
		Vector3 start_scale = cachedTransform.localScale;
		while (shrinkCounter > 0.0f) {
			float t = (expandDuration - shrinkCounter) / expandDuration;
			float a = animationCurve.Evaluate (t);
			Vector3 scale = ELDETEC.Mathf.Lerp (start_scale, target_scale, a);
			cachedTransform.localScale = scale;

			shrinkCounter -= Time.deltaTime;
			yield return null;
		}
		cachedTransform.localScale = target_scale;
		isShrinking = false;
		scaleCoroutine = null;
	}


	public void SetEnableRaycastExtender (bool enable)
	{
		raycastExtender.SetActive (enable);
	}

	#region	implemented interface


	public void OnBeginDrag (PointerEventData eventData)
	{
		dragOpOnBeginDrag ();
	}

	/// <summary>
	/// Places the block at the pointer's world point plus the lift, fixed at z -5, then lets the
	/// game field update its hover feedback.
	/// </summary>
	public void OnDrag (PointerEventData eventData)
	{
		Vector3 drag_offset = cachedTransform.TransformVector (grabPosOffset);
		Vector3 cursor_pos = Camera.main.ScreenToWorldPoint (Input.mousePosition) + drag_offset;
		cursor_pos.z = 0.0f - 5.0f;
		cachedTransform.position = cursor_pos;

		DragOpOnDrag ();
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		dragOpOnEndDrag ();
	}
	#endregion

	public void DragOpOnDrag ()
	{
		gameField.UpdateMouseOver (this);
	}

	public void DragOpOnBeginDrag ()
	{
		dragOpOnBeginDrag ();
	}

	/// <summary>
	/// Turning off raycasts lets drop targets under the pointer receive the drop. Position and
	/// parent are saved for a later return, and the block moves under the drag root. Outside crane
	/// mode the resource preview is set to current income minus cost plus what the units generate,
	/// and the cost is paid at once.
	/// </summary>
	private void dragOpOnBeginDrag ()
	{
		canvasGroup.blocksRaycasts = false;
		blockBeginDragged = gameObject;

		startPosition = cachedTransform.position;
		startParent = cachedTransform.parent;

		Expand ();

		cachedTransform.SetParent (dragRootTransform);


		gameField.BeginDrag ();
		SetEnableShadow (true);

		costsCanvasGroup.gameObject.SetActive (false);


		Incomes incomes = gameField.GetCurrentIncomes ();
		int[] generate_amount = getGenerateAmount ();
		if (!isCraneMode ()) {
			CityResources.Instance.SetNextPopulation (incomes.popuration + generate_amount [0]);
			for (int i = 0; i < (int)ECityRes.num; i++) {
				// Slot 0 of the generated amounts feeds the population preview, so resource i
				// reads slot i + 1.
				CityResources.Instance.SetNextRes ((ECityRes)i, incomes.cityRes [i] - costs [i] + generate_amount [i + 1]);
			}
			PayCost ();
		}

		foreach (var unit in units) {
			gameField.SetEnableDisplayExpBar (unit.BlockType, unit.Level, true);
		}

	}

	/// <summary>
	/// Sums each unit's total income into the slot given by its block type.
	/// </summary>
	private int[] getGenerateAmount()
	{
		int[] gene = new int[4];
		foreach (var unit in units) {
			gene [(int)unit.BlockType] += unit.GetTotalIncome ();
		}
		return gene;
	}
	/// <summary>
	/// Cos of time times pi completes a cycle every 2 seconds. Color.Lerp clamps negative values to
	/// white, so icons of unaffordable resources fade from red to white over one second and stay
	/// white for the next.
	/// </summary>
	private void blink ()
	{
		float t = Mathf.Cos (Time.time * Mathf.PI);
		Color c = Color.Lerp (Color.white, Color.red, t);

		for (int i = 0; i < (int)ECityRes.num; i++) {
			if (IsEnoughRes ((ECityRes)i)) {
				costIcons [i].color = Color.white; 
			} else {
				costIcons [i].color = c; 
			}
		}


	}

	private bool isCraneMode ()
	{
		return Units [0].IsCraneMode ();
	}

	public bool DragOpOnEndDrag ()
	{
		return dragOpOnEndDrag ();
	}
	/// <summary>
	/// A parent still tagged as the drag root means no target took the block, so it goes back and
	/// is refunded. In crane mode its units are also released and this controller is destroyed. A
	/// game-field parent means success. Any other parent sends the block back, yet still counts as
	/// a handled drop.
	/// </summary>
	private bool dragOpOnEndDrag ()
	{
		bool result = false;
		canvasGroup.blocksRaycasts = true;
		blockBeginDragged = null;
		gameField.ClearSlotColor ();
		gameField.EndDrag ();

		costsCanvasGroup.gameObject.SetActive (true);

		if (cachedTransform.parent.tag == Tags.blockDragRoot) {
			// ドロップ失敗時
			backToStartPositionAndMore ();
			if (isCraneMode ()) {
				foreach (var unit in Units) {
					unit.SetBlockController (null);
					unit.SetCraneMode ();
				}
				GameSceneManager.Instance.ResetCranePosition ();
				Destroy (this.gameObject);
			}
		} else {
			if (cachedTransform.parent.tag == Tags.gameField) {
				// ドロップ成功時
				gameField.AddDropBlock (this);
				SetEnableShadow (false);
				if (!isCraneMode ()) {
					GameSceneManager.Instance.IncrementTurn (this);
					stockField.RemoveStockedBlock (this);
				} else {
					// IsMoved decides whether a crane drop finishes the fishing or puts the crane
					// back and returns the units to crane mode.
					if (IsMoved) {
						GameSceneManager.Instance.FinishCraneFishing ();
					} else {
						GameSceneManager.Instance.ResetCranePosition ();
						foreach (var unit in Units) {
							unit.SetCraneMode ();
						}
					}
				}

				// The units drop their link to this controller before the block object is
				// destroyed.
				foreach (var unit in Units) {
					unit.SetBlockController (null);
				}
				Destroy (this.gameObject);

			} else {
				backToStartPositionAndMore ();
			}

			if (IsEnableSe) {
				SoundManager.Instance.PlaySe ("drop");
			}
			result = true;
		}
		// Clears the resource preview and the level bars set at drag start in every outcome.
		CityResources.Instance.ClearNexts ();
		gameField.SetEnableDisplayExpBar (false);

		changeState (EState.idle);
		return result;
	}

	/// <summary>
	/// True only when the slot lies inside the field and its position is within one unit of the
	/// given unit's position.
	/// </summary>
	public bool isCompleteFit (int[] slot_index, BlockUnitController unit)
	{
		if (!gameField.IsInside (slot_index)) {
			return false;
		}
		if ((gameField.GetSlotPosition (slot_index) - unit.position).sqrMagnitude < 1.0f) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Type 0 blocks never rotate on click; others begin the quarter-turn state.
	/// </summary>
	public virtual void OnPointerClick (PointerEventData event_data)
	{
		if (TypeIndex != 0) {
			rotate ();
		}
	}

	protected float protecteChatteringCounter;
	protected const float cProtectChatteringTime = 0.4f;

	/// <summary>
	/// The state returns to idle only when the stock accepts the block.
	/// </summary>
	public bool TryToDropOnStock ()
	{
		bool ret = stockField.Drop (this);
		if (ret) {
			changeState (EState.idle);

		}
		return ret;
	}

	/// <summary>
	/// Assigns by list position, so slot_indexes must hold at least one entry per unit, in unit
	/// order.
	/// </summary>
	public void SetSlotIndexes (int[][] slot_indexes)
	{
		for (int i = 0; i < units.Count; i++) {
			units [i].SlotIndex = slot_indexes [i];
		}
	}
	public int[][] CalcSlotIndex (GameFieldController field)
	{
		int[][] slot_indexes = new int[units.Count][];
		for (int i = 0; i < units.Count; i++) {
			BlockUnitController unit = units [i];
			slot_indexes [i] = unit.CalcSlotIndex (field);
		}
		return slot_indexes;
	}
	/// <summary>
	/// The first line holds type and rotation, followed by one line of slot indices per unit.
	/// </summary>
	public override string ToString ()
	{
		string str = "";
		str += typeIndex.ToString () + " " + rotIndex.ToString () + "\n";
		for (int i = 0; i < units.Count; i++) {
			var unit = units [i];
			str += unit.SlotIndex [0].ToString () + " " +
			unit.SlotIndex [1].ToString () + "\n";
		}
		return str;
	}

	[ContextMenu("Dump")]
	public void Dump ()
	{
		string str = "";
		for (int i = 0; i < units.Count; i++) {
			var unit = units [i];
			str += "i:" + i + ":" +
			unit.BlockType + "\n";
		}
		Debug.Log (str);
	}
}
