/*
 * Manages the battle stage: scrolling background panels, walls, the fade filter and the active
 * battle field. Each StagePanel keeps a linked list of tiles and, every frame from Update, creates
 * tiles until the camera's widest view is covered and hides tiles that have left it. Context
 * events clear panels on a new wave or a continue, and fade out and drop walls on moving to
 * another world, with the reverse on return. Fade completion runs through a one-shot callback
 * fired from OnUpdate once the filter animation stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleStage : BattleBehaviour {

	#region class BattleStage

	/// <summary>
	/// One horizontally repeating background layer. _leftPanel and _rightPanel mark the outermost
	/// tiles with live objects; nodes outside them stay in the list with their center and
	/// direction, so a hidden tile comes back in the same place.
	/// </summary>
	[Serializable]
	public class StagePanel {
		/// <summary>
		/// One tile position: center is its world x, offset is its overlap with a neighbour, and
		/// direction is +1 or -1 for mirroring. obj is null while the tile is hidden.
		/// </summary>
		public class PanelObject {
			public StagePanel panel;
			public BattleStageComponent component;
			public GameObject             obj;
			public float                      center;
			public float                      offset;
			public float                      direction = 1.0f;

			/// <summary>
			/// Wraps the scene's own panel object, taking its current x as the center.
			/// </summary>
			public PanelObject(StagePanel panel, GameObject obj, float offset) {
				this.panel  = panel;
				this.obj    = obj;
				this.center = obj.transform.position.x;
				this.offset = offset;
				this.component = obj.GetComponent<BattleStageComponent>();
			}

			/// <summary>
			/// A new tile with no object yet; its center is set by CalcCenterLeftOf or
			/// CalcCenterRightOf and its object made by CreateObject.
			/// </summary>
			public PanelObject(StagePanel panel, float offset) {
				this.panel  = panel;
				this.offset = offset;
			}

			/// <summary>
			/// Uses the right neighbour's offset, not this tile's, so the overlap stored on a tile
			/// applies on its left side, as in CalcCenterRightOf.
			/// </summary>
			public void CalcCenterLeftOf(PanelObject right) {
				this.center = (right.center - panel.width) + right.offset;
			}

			/// <summary>
			/// Example with width 10, left center 0 and this offset 1: the center is 9, so the
			/// tiles overlap by 1.
			/// </summary>
			public void CalcCenterRightOf(PanelObject left) {
				this.center = (left.center + panel.width) - this.offset;
			}

			/// <summary>
			/// Mirrors relative to the neighbour, so with reverse set the tiles alternate +1, -1,
			/// +1.
			/// </summary>
			public void ReverseDirection(PanelObject neighbor) {
				this.direction = neighbor.direction * -1.0f;
			}

			/// <summary>
			/// Clones the source object as its sibling at this center, flipping the x scale by
			/// direction. Does nothing if the tile already has an object.
			/// </summary>
			public void CreateObject() {
				if (this.obj != null) {
					return;
				}

				var src      = this.panel.obj;
				var clone    = GameObjectUtility.AddChild(src.transform.parent.gameObject, src);
				var t        = clone.transform;
				var st       = src.transform;
				var position = st.position;
				position.x = this.center;
				t.position = position;
				t.rotation = st.rotation;
				var scale = st.localScale;
				scale.x *= this.direction;
				t.localScale = scale;

				this.obj       = clone;
				this.component = this.obj.GetComponent<BattleStageComponent>();
			}

			public void DestoryObject() {
				if (this.obj == null) {
					return;
				}
				// The source object is kept, so hiding or Clear does not destroy the scene's
				// original panel.
				if (this.obj == this.panel.obj) {
					return;
				}
				GameObject.Destroy(this.obj);
				this.obj       = null;
				this.component = null;
			}

			public float left {
				get {
					return this.center - panel.width / 2.0f;
				}
			}

			public float right {
				get {
					return this.center + panel.width / 2.0f;
				}
			}
		}

		public GameObject obj;
		public GameObject normal;
		public GameObject fever;
		public float  width;
		public bool   reverse;
		public float  offsetMin;
		public float  offsetMax;

		/// <summary>
		/// Camera view width at maximum zoom, fixed at Init; the tiling covers this width around
		/// the camera's x.
		/// </summary>
		private Transform							 _cameraTransform;
		private float 								 _cameraViewWidth;
		private int 								 _cachedOffsetCount;
		private LinkedList<PanelObject>              _objects = new LinkedList<PanelObject>();
		private LinkedListNode<PanelObject>          _leftPanel;
		private LinkedListNode<PanelObject>          _rightPanel;

		public LinkedList<PanelObject> panelObjList {
			get {
				return this._objects;
			}
		}

		/// <summary>
		/// Measures the view width at the source panel's position pushed by cameraDistanceCorrect
		/// along z, attaches a BattleStageComponent holding the normal and fever children, then
		/// seeds the list.
		/// </summary>
		public void Init(BattleCamera camera,int cachedOffsetCount, float cameraDistanceCorrect) {
			this._cameraTransform   = camera.transform;
			var cameraZoomPosition  = this.obj.transform.position;
			cameraZoomPosition.z += cameraDistanceCorrect;
			this._cameraViewWidth   = camera.GetMaxZoomViewWidth(cameraZoomPosition);
			this._cachedOffsetCount = cachedOffsetCount;

			var component    = this.obj.AddComponent<BattleStageComponent>();
			component.normal = this.normal;
			component.fever  = this.fever;

			this.Init();
		}

		private void Init() {
			// Seeds the list with the source tile, which starts as both ends of the shown range;
			// offsets are random between offsetMin and offsetMax.
			var o = this._objects.AddFirst(new PanelObject(this, this.obj, UnityEngine.Random.Range(offsetMin, offsetMax)));
			this._leftPanel  = o;
			this._rightPanel = o;
		}

		/// <summary>
		/// Each side loops until covered but hides at most one tile per frame, and only when the
		/// next tile inward is wholly past the edge. Example: width 10, view 20, camera at 0, first
		/// tile at 0 and offsets of 1: the left edge -10 is not covered by -5, so ShowLeft adds a
		/// tile centered at -9 reaching -14, and the right side adds one at 9 reaching 14.
		/// </summary>
		public void Update() {
			var left = this._cameraTransform.position.x - (this._cameraViewWidth / 2.0f);//カメラの見える場所の左端のX座標。
			if (this._leftPanel.Value.left > left) {
				while (this._leftPanel.Value.left > left) {
					this.ShowLeft();
				}
			}
			else if (this._leftPanel.Next != null && this._leftPanel.Next.Value.right < left) {//もしカメラの見える一個内側にパネルがあればパネルを削除する。
				this.HideLeft();
			}

			var right = this._cameraTransform.position.x + (this._cameraViewWidth / 2.0f);//カメラの見える場所の右端のX座標。
			if (this._rightPanel.Value.right < right) {
				while (this._rightPanel.Value.right < right) {
					this.ShowRight();
				}
			}
			else if (this._rightPanel.Previous != null && this._rightPanel.Previous.Value.left > right) {
				this.HideRight();
			}
		}

		/// <summary>
		/// Reuses the node further left when one exists; otherwise it inserts a new node with a
		/// random offset against the current leftmost. Either way the tile's object is then
		/// created.
		/// </summary>
		private void ShowLeft() {
			if (this._leftPanel.Previous == null) {
				var left = new PanelObject(this, UnityEngine.Random.Range(offsetMin, offsetMax));
				left.CalcCenterLeftOf(this._leftPanel.Value);
				if (this.reverse) {
					left.ReverseDirection(this._leftPanel.Value);
				}
				this._leftPanel = this._objects.AddBefore(this._leftPanel, left);
			}
			else {
				this._leftPanel = this._leftPanel.Previous;
			}

			this._leftPanel.Value.CreateObject();
		}

		private void ShowRight() {
			if (this._rightPanel.Next == null) {
				var right = new PanelObject(this, UnityEngine.Random.Range(offsetMin, offsetMax));
				right.CalcCenterRightOf(this._rightPanel.Value);
				if (this.reverse) {
					right.ReverseDirection(this._rightPanel.Value);
				}
				this._rightPanel = this._objects.AddAfter(this._rightPanel, right);
			}
			else {
				this._rightPanel = this._rightPanel.Next;
			}

			this._rightPanel.Value.CreateObject();
		}

		/// <summary>
		/// Removes the object but keeps the node, moving the left end one tile inward.
		/// </summary>
		private void HideLeft() {
			this._leftPanel.Value.DestoryObject();
			this._leftPanel = this._leftPanel.Next;
		}

		private void HideRight() {
			this._rightPanel.Value.DestoryObject();
			this._rightPanel = this._rightPanel.Previous;
		}

		/// <summary>
		/// Destroys the cloned objects, empties the list and reseeds it from the source object with
		/// a fresh random offset.
		/// </summary>
		public void Clear() {
			foreach (var p in this._objects) {
				p.DestoryObject();
			}
			this._objects.Clear();
			
			this.Init();
		}
	}

	#endregion

	public GameObject            ground;
	public Transform[]           playersPosition;
	public Transform[]           enemiesPosition;
	public Transform			 giantBossPosition;
	public OffscreenPoint[]      offscreenPoints;
	public Transform             groundLinePoint;
	public GameObject            background;
	public StagePanel[]          panels;
	public GameObject            cameraEffect;
	public float                 cameraDistanceCorrect;
	public int					 cachedOffsetCount = 5;
	public bool                  roop;
	public GameObject[]          walls;
	public BattleField           fieldSpace;
	public SpModePosition        spModePosition;
	public GameObject            friendDistancePanel;
	[HideInInspector]
	public BattleFieldComponent  field;
	
	private Dictionary<GameObject, int> _panelLayers = new Dictionary<GameObject, int>();

	private HashSet<BattleField> _fieldObjects = new HashSet<BattleField>();

	private Animation _stageFilterAnimation;
	private BattleCamera _camera;

	/// <summary>
	/// One-shot callbacks for the running filter animation; OnUpdate invokes and clears them once
	/// the animation stops.
	/// </summary>
	private event Action _OnFinishFilterAnimation;

	private bool     		_enabledWall;
	private Vector2  		_leftSide;
	private Vector2  		_rightSide;
	
	public virtual Vector2 leftSidePosition
	{
		get { return _leftSide; }
	}
	public virtual Vector2 rightSidePosition
	{
		get { return _rightSide; }
	}

	public Vector3 groundLinePosition {
		get {
			return this.groundLinePoint.position;
		}
	}

	public float groundLineHeight {
		get {
			return ground.transform.position.y;
		}
	}

	public bool enabledWall {
		get { 
			return this._enabledWall; 
		}
	}

	public virtual void slideWalls(float x)
	{
	}

	public virtual void slideWall(StageWall.WallType wallType,float x)
	{
	}
	
	/// <summary>
	/// Hides the filter object, moves the camera effect under the surface effect camera,
	/// initialises the field space and panels, then subscribes to context events. _camera is set
	/// before InitPanel because the panels read it.
	/// </summary>
	protected override void OnInit() {
		this._stageFilterAnimation = context.mainCamera.stageFilterAnimation;
		this._stageFilterAnimation.gameObject.SetActive(false);

		if (this.cameraEffect != null) {
			this.cameraEffect.transform.parent = context.surfaceEffectCamera.transform;
		}

		this._camera = context.mainCamera;
		if (this.fieldSpace != null) {
			this.fieldSpace.Init(this);
		}
		this.InitPanel();

		context.OnInitWave       += this.OnInitWave;
		context.OnContinue       += this.OnContinue;
		context.OnMoveAnotherWorld += this.OnMoveAnotherWorld;
		context.OnComeBackAnoterWorld += this.OnComeBackAnoterWorld;
	}
	
	private void Awake() {
	}

	/// <summary>
	/// In roop mode the walls are hidden and offscreen points located Left or Right are dropped,
	/// keeping the rest, and the wall flag starts off. The side positions are then read from the
	/// walls by their StageWall type.
	/// </summary>
	private void Start() {
		if (roop) {
			foreach (var wall in walls) {
				wall.SetActive(false);
			}
	
			var offsetPoints = new List<OffscreenPoint>();
			foreach (var offsetPoint in offscreenPoints) {
				if (offsetPoint.location ==  OffscreenPoint.PointLocation.Left) {
					continue;
				}
				if (offsetPoint.location ==  OffscreenPoint.PointLocation.Right) {
					continue;
				}
				offsetPoints.Add(offsetPoint);
			}
			this.offscreenPoints = offsetPoints.ToArray();

		}
			
		
		this._enabledWall = !roop;

		foreach (var w in walls) {
			var wall = w.GetComponent<StageWall>();
			switch (wall.type) {
			case StageWall.WallType.Left:
				this._leftSide = w.transform.position;
				break;
			case StageWall.WallType.Right:
				this._rightSide = w.transform.position;
				break;
			}
		}
	}
	
	private void Update() {
		this.OnUpdate();
	}
	
	protected void OnUpdate() {
		this.UpdatePanel();
		
		// With nothing queued there is nothing to do; while the animation plays, the callbacks
		// wait for a later frame.
		if (this._OnFinishFilterAnimation == null) {
			return;
		}
		if (this._stageFilterAnimation.isPlaying) {
			return;
		}
		
		this._OnFinishFilterAnimation();
		this._OnFinishFilterAnimation = null;
	}

	public void ShowBackground() {
		this.background.SetActive(true);
	}

	public void HideBackground() {
		this.background.SetActive(false);
	}

	public Boolean IsVisible() {
		return this.background.activeSelf;
	}

	/// <summary>
	/// Shows the background before playing, so it is visible as the filter fades; on finish the
	/// filter object hides and the camera effect returns.
	/// </summary>
	public void FadeIn() {
		this._OnFinishFilterAnimation += this.OnFinishFadeIn;
		this.background.SetActive(true);
		this._stageFilterAnimation.Play("fadein");
	}
	
	private void OnFinishFadeIn() {
		this._stageFilterAnimation.gameObject.SetActive(false);
		if (this.cameraEffect != null) {
			this.cameraEffect.SetActive(true);
		}
	}

	/// <summary>
	/// The background hides only after the fadeout animation ends.
	/// </summary>
	public void FadeOut() {
		this._OnFinishFilterAnimation += this.OnFinishFadeOut;
		this._stageFilterAnimation.gameObject.SetActive(true);
		this._stageFilterAnimation.Play("fadeout");
		if (this.cameraEffect != null) {
			this.cameraEffect.SetActive(false);
		}
	}
	
	private void OnFinishFadeOut() {
		this.background.SetActive(false);
	}

	private void InitPanel() {
		foreach (var panel in this.panels) {
			panel.Init(this._camera, this.cachedOffsetCount, this.cameraDistanceCorrect);
		}
	}

	private void UpdatePanel() {
		foreach (var panel in this.panels) {
			panel.Update();
		}
	}

	/// <summary>
	/// A new wave clears the panels and the field; a continue clears the panels only.
	/// </summary>
	private void OnInitWave() {
		this.ClearPanel();
		this.ResetField();
	}

	private void OnContinue() {
		this.ClearPanel();
	}

	public void ClearPanel() {
		foreach (var panel in this.panels) {
			panel.Clear();
		}
	}

	private void OnMoveAnotherWorld() {
		this.FadeOut();
		this.DisableWall();
	}

	private void OnComeBackAnoterWorld() {
		this.FadeIn();
		this.EnableWall();
	}

	/// <summary>
	/// Finishes the current field before adding a new component of type T to the stage object and
	/// making it current.
	/// </summary>
	public T SetField<T>() where T : BattleFieldComponent {
		if (this.field != null) {
			this.field.Finish();
		}
		var component = this.gameObject.AddComponent<T>();
		this.field = component;
		
		return component;
	}

	public virtual void SwitchNormalFeverStage(bool switchFromNormalToFever) {
	}
	
	public void ResetField() {
		if (this.field != null) {
			this.field.Finish();
		}
		this.field = null;
	}

	/// <summary>
	/// A set, so adding the same field object twice keeps one entry.
	/// </summary>
	public void AddFieldObject(BattleField obj) {
		this._fieldObjects.Add(obj);
	}

	public void RemoveFieldObject(BattleField obj) {
		this._fieldObjects.Remove(obj);
	}

	public void SetFieldPanel(GameObject panel) {
		foreach (var obj in this._fieldObjects) {
			obj.SetPanel(panel);
		}
	}

	public void ClearFieldPanal() {
		foreach (var obj in this._fieldObjects) {
			obj.ClearPanal();
		}
	}

	/// <summary>
	/// Has no effect in roop mode or when the walls already match the requested state.
	/// </summary>
	public void EnableWall() {
		if (roop) {
			return;
		}
		if (this._enabledWall) {
			return;
		}

		this._enabledWall = true;
		foreach (var wall in walls) {
			wall.SetActive(true);
		}
	}

	public void DisableWall() {
		if (roop) {
			return;
		}
		if (!this._enabledWall) {
			return;
		}

		this._enabledWall = false;
		foreach (var wall in walls) {
			wall.SetActive(false);
		}
	}

}
