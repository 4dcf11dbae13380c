using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;


namespace MELTAZO
{
	/// <summary>
	/// Panel de control de entrada de cosas de construccion o entrenar y tiempos de espera.
	/// </summary>
	public class ConstructionQueue : Widget
	{
		/// <summary>
		/// Evento que se ejecuta cuando se termina de construir una unidad
		/// </summary>
		private ArmyUnitConstructedEvent onUnitConstructed;
		/// <summary>
		/// Hand-written accessors with Delegate.Combine and Remove. A handler added twice is called
		/// twice.
		/// </summary>
		public event ArmyUnitConstructedEvent OnUnitConstructed { add { onUnitConstructed = (ArmyUnitConstructedEvent)Delegate.Combine(onUnitConstructed, value); } remove { onUnitConstructed = (ArmyUnitConstructedEvent)Delegate.Remove(onUnitConstructed, value); } }

		/// <summary>
		/// Evento que se ejecuta cuando se cancela la construccion de una unidad en el panel
		/// </summary>
		private ArmyUnitCancelConstructionEvent onUnitCancelConstruction;
		public event ArmyUnitCancelConstructionEvent OnUnitCancelConstruction { add { onUnitCancelConstruction = (ArmyUnitCancelConstructionEvent)Delegate.Combine(onUnitCancelConstruction, value); } remove { onUnitCancelConstruction = (ArmyUnitCancelConstructionEvent)Delegate.Remove(onUnitCancelConstruction, value); } }
		
		/// <summary>
		///  Lista de imagenes de los cascos. <br/>
		///  Sirven para saber que opera estas manejando en el momento.
		/// </summary>
		ImageAsset [] queue_hud_opera;

		/// <summary>
		/// Escala del tamano del panel
		/// </summary>
		float scale_xy;

		/// <summary>
		/// Tipo de edificio que estas manejando
		/// </summary>
		Game.BuildingType _buildingType;

		/// <summary>
		/// Opera en que estas
		/// </summary>
		Game.OperaType opera = Game.OperaType.Butterfly;

		/// <summary>
		/// Lista de unidades en construccion en el panel
		/// </summary>
		Game.OperaUnitType [] unitType = new Game.OperaUnitType[]{Game.OperaUnitType.None,
														Game.OperaUnitType.None,
														Game.OperaUnitType.None,
														Game.OperaUnitType.None,
														Game.OperaUnitType.None,
														Game.OperaUnitType.None,
														Game.OperaUnitType.None};

		/// <summary>
		/// Identificador del elemento del panel con el cual se realiza una accion
		/// </summary>
		public int index = -1;

		/// <summary>
		/// Limite de elementos permitidos en el panel
		/// </summary>
		int _limit;

		/// <summary>
		/// Cantidad de elementos en la lista actual
		/// </summary>
		int _count = 0;

		/// <summary>
		/// Tiempo total de construccion
		/// </summary>
		float _totalTime = 0;

		/// <summary>
		/// Tiempo en la construccion del elemento actual
		/// </summary>
		float time = 0;

		/// <summary>
		/// Casco de la opera actual
		/// </summary>
		UISprite hud;

		/// <summary>
		/// Circulo direccional que nos recuerda donde estamos
		/// </summary>
		UISprite iTime = new UISprite(1);

		/// <summary>
		///  Imagen del panel con los cascos ya dibujados
		/// </summary>
		ImageAsset queue_bg;

		/// <summary>
		/// Fondo del panel
		/// </summary>
		UISprite bg;

		/// <summary>
		/// Circulo Direccional
		/// </summary>
		ImageAsset queue_time;

		/// <summary>
		/// Coordenadas de textura (de 0 a 1) de cada casco dentro de la imagen del panel.
		/// </summary>
		static float[] convers = new float[] { 0,0,	.5f,.166666667f,	.5f,0,	1,		.166666667f
											  ,0,.166666667f,	.5f,.333333334f,	.5f,.16666667f, 1,	.333333334f
											  ,0, .333333334f,	.5f,.5f,	.5f,.333333334f, 1,		.5f
											  , 0,.5f,			.5f,.6666667f, .5f,.5f,	 1,		.6666667f
											  , 0,.6666667f,	.5f,.8333333f, .5f,.6666667f, 1,.8333333f
											  , 0,.6666667f,	.5f,.8333333f, .5f,.6666667f, 1,.8333333f
											  , 0,.6666667f,	.5f,.8333333f, .5f,.6666667f, 1,.8333333f
											  , 0,.6666667f,	.5f,.8333333f, .5f,.6666667f, 1,.8333333f
											  , 0,.6666667f,	.5f,.8333333f, .5f,.6666667f, 1,.8333333f
											  , 0,.8333333f,	.5f,		1, .5f,.8333333f, 1, 		1
		};
		#region Construct constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="container">Contenedor de todos los elementos del panel</param>
		/// <param name="type">Tipo de construccion asociada a este panel</param>
		/// <param name="opera">Opera actual seleccionada</param>
		/// <param name="scale_xy">Escala del tamano. (<b>no la resolucion</b>)</param>
		public ConstructionQueue( MenuBase container, Game.BuildingType type,
								  Game.OperaType opera = Game.OperaType.Butterfly, float scale_xy = 1.5f)
		{
			queue_hud_opera = new ImageAsset[]{container.LoadImage("/Application/Assets/images/menu/hud/queue_hud_butterfly.png"),
											   container.LoadImage("/Application/Assets/images/menu/hud/queue_hud_carmen.png"),
											   container.LoadImage("/Application/Assets/images/menu/hud/queue_hud_aida.png"),
											   container.LoadImage("/Application/Assets/images/menu/hud/queue_hud_valkiria.png"),
											   container.LoadImage("/Application/Assets/images/menu/hud/queue_hud_salome.png")
			};

			queue_bg = container.LoadImage("/Application/Assets/images/menu/hud/background_queue.png");
			queue_time = container.LoadImage("/Application/Assets/images/menu/hud/queue_time.png");

			this.scale_xy = scale_xy;
			this.opera = opera;
			_buildingType = type;
			// The building type value sets the capacity: type 0 gives 6 slots and type 1 gives 3.
			// The unitType array keeps 7 entries so the shift in NextUnit can read one past the
			// last used slot.
			_limit = 6 - 3 * (int)type;
			bg = new UISprite(1);


			bg.Image = queue_bg;
			bg.ShaderType = Sce.PlayStation.HighLevel.UI.ShaderType.Texture;
			UISpriteUnit unit = bg.GetUnit(0);
			
			unit.SetPosition(0, 0);
			// For type 1, the background keeps only the left half of the image (U2 = 0.5),
			// matching the three-slot capacity.
			unit.SetSize(bg.Image.Width * scale_xy * (1 - .5f * (int)type), bg.Image.Height * scale_xy);

			unit.U1 = 0;
			unit.V1 = 0;
			unit.U2 = 1 - (int)type * .5f;
			unit.V2 = 1;
			SetPosition(25 * scale_xy, AppMain.viewport.Height - bg.Image.Height * scale_xy - 5 * scale_xy);
			SetSize(bg.Image.Width * scale_xy, bg.Image.Height * scale_xy);
			
			base.RootUIElement.AddChildLast(bg);

			// One sprite unit per slot. UpdateQueue must run before the hud is drawn, so that
			// empty slots are shrunk to size zero.
			hud = new UISprite(_limit);
			hud.Image = queue_hud_opera[(int)opera];
			hud.ShaderType = Sce.PlayStation.HighLevel.UI.ShaderType.Texture;
			hud.SetPosition(6 * scale_xy, 6 * scale_xy);
			UpdateQueue();


			base.RootUIElement.AddChildLast(hud);


			
			iTime.Image = queue_time;
			iTime.SetPosition(0 * scale_xy, 0 * scale_xy);
			iTime.ShaderType = Sce.PlayStation.HighLevel.UI.ShaderType.Texture;
			UISpriteUnit unitT = iTime.GetUnit(0);
			// queue_time is a vertical strip of 10 progress frames. Each unit shows one tenth of
			// the image height.
			unitT.SetSize(iTime.Image.Width * scale_xy, iTime.Image.Height / 10 * scale_xy);
			unitT.SetPosition(6 * scale_xy, 6 * scale_xy);
			unitT.U1 = 0;
			// V1 above V2 here, so the frame is drawn flipped vertically until Update sets the
			// first progress frame.
			unitT.V1 = 1;
			unitT.U2 = 1;
			unitT.V2 = 0.9f;

			base.RootUIElement.AddChildLast(iTime);

			iTime.Visible = false;
		}

		#endregion

		#region Properties Construct
		/// <summary>
		/// Get del tipo de panel actual
		/// </summary>
		public Game.BuildingType BuildingType
		{
			get { return _buildingType; }
		}

		/// <summary>
		/// Get / Set de la opera actural
		/// </summary>
		public Game.OperaType Opera
		{ 
			get { return opera;} 
			set{
				opera = value;
				hud.Image = queue_hud_opera[(int)opera]; 
			}
		}

		/// <summary>
		/// Get de la lista de elementos en construccion
		/// </summary>
		public Game.OperaUnitType[] QueueList { get { return unitType; } }
		#endregion

		#region Methods Construct
		/// <summary>
		/// Comprueba si un elemento esta en el panel 
		/// </summary>
		/// <param name="unit">Identificador de la unidad que se quiere comprobar</param>
		/// <returns>Devuelve cierto si esta en construccion esta unidad.</returns>
		public bool Contains(Game.OperaUnitType unit)
		{
			// Only the first _count slots are searched. Slots beyond that are treated as empty.
			for (int i = 0; i < _count; i++)
				if (unitType[i] == unit)
					return true;
			return false;
		}

		/// <summary>
		/// Get / Set del tiempo restante de construccion del elemento actual.
		/// </summary>
		public float CurrentTime { get { return time; } set { time = value; } }

		/// <summary>
		/// Cierra por completo el panel de construccion
		/// </summary>
		public void CancelEverything()
		{
			// Every slot is cleared and the count with them, so the next unit starts the timer
			// again; the timer is hidden and the helmets redrawn empty.
			for (int i = 0; i < unitType.Length; i++)
			{
				unitType[i] = Game.OperaUnitType.None;
			}
			_count = 0;
			iTime.Visible = false;
			UpdateQueue();
		}

		/// <summary>
		/// Pide al panel de que construya un nuevo elemento.
		/// </summary>
		/// <param name="unit">Identificador de lo que se quiere construir</param>
		/// <returns>Devuelve cierto si es posible</returns>
		public bool Construct(Game.OperaUnitType unit)
		{
			// Rejects the request when the queue is full or the unit is None. False means nothing
			// was queued.
			if (_count < _limit && unit != Game.OperaUnitType.None)
			{
				unitType[_count] = unit;
				_count++;

				// Only the first unit queued into an empty queue starts the timer. Later units
				// wait behind slot 0.
				if (_count == 1)
				{
					iTime.Visible = true;
					this.StartTimer();
				}

				UpdateQueue();

				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Finaliza el objeto actual
		/// </summary>
		/// <param name="startPos">Misma posicion de elementos</param>
		private void NextUnit(int startPos = 0)
		{

			// Shifts the later entries one place left over the removed slot. The extra array entry
			// keeps i + 1 inside the array when the queue is full.
			for (int i = startPos; i < _count; i++)
				unitType[i] = unitType[i + 1];

			_count--;

			// The timer restarts only when the unit in progress (slot 0) leaves. Removing a
			// waiting unit keeps the current progress.
			if (startPos == 0)
			{
				if (_count>0)
				{
					iTime.Visible = true;
					this.StartTimer();
				} else
					iTime.Visible = false;
			}

			UpdateQueue();
		}

		/// <summary>
		/// Configura el tiempo de construccion del proximo elemento
		/// </summary>
		private void StartTimer()
		{
			Game.OperaUnitType unit = unitType[0];
			if (unit != Game.OperaUnitType.None)
			{
				// Build time comes from the stats table indexed by opera and unit, so changing
				// Opera mid-build does not change the running unit's total until the next
				// StartTimer.
				_totalTime = Game.unitStats[(int)opera,(int)unit].TimeCost;
				time = 0;
			}
		}

		/// <summary>
		/// Actualiza los tiempos de construccion
		/// </summary>
		private void UpdateQueue()
		{
			// The hud image is laid out as 2 columns by 6 rows of helmet cells. One cell is half
			// the width and a sixth of the height.
			int w = hud.Image.Width / 2;
			int h = hud.Image.Height / 6;

			for (int i = 0; i < _limit; i++)
			{
				UISpriteUnit unit = hud.GetUnit(i);
				if (unitType[i] != Game.OperaUnitType.None)
				{
					unit.SetSize(w * scale_xy, h * scale_xy);
					unit.SetPosition((unit.Width + 12 * scale_xy) * i, 0);
					// convers stores 8 floats per unit type. Only the first four are read here, as
					// U1, V1, U2, V2. For example, unit type 2 starts at index 16.
					int index = (int)unitType[i] * 8;
					unit.U1 = convers[index + 0];
					unit.V1 = convers[index + 1];
					unit.U2 = convers[index + 2];
					unit.V2 = convers[index + 3];
				}
				else
				{
					// Empty slots are hidden by shrinking them to zero size rather than by
					// changing visibility.
					unit.SetSize(0, 0);
				}
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Evento del panel cuando recibe un click de touch
		/// </summary>
		/// <param name="touchEvents">Manejador del Touch</param>
		protected override void OnTouchEvent(Sce.PlayStation.HighLevel.UI.TouchEventCollection touchEvents)
		{
			base.OnTouchEvent(touchEvents);
			UISpriteUnit unit = bg.GetUnit(0);

			foreach (TouchEvent touchEvent in touchEvents)
			{
				Vector2 point = touchEvent.LocalPosition;

				if (touchEvent.Type == TouchEventType.Up)
				{
					// The tapped slot is the touch X divided by the drawn background width over the
					// slot count. With a 600-wide background and 6 slots, x = 250 gives slot 2.
					int i = (int)FMath.Floor(point.X / (unit.Width / _limit));
					if (unitType[i] != Game.OperaUnitType.None)
					{
						// Listeners are told about the cancel before the entry is shifted out,
						// while unitType[i] still holds the cancelled unit.
						if(onUnitCancelConstruction != null)
							onUnitCancelConstruction(this, unitType[i]);

						NextUnit(i);
					}
				}
			}
		}

		/// <summary>
		/// Actualiza el panel
		/// </summary>
		/// <param name="elapsedTime">Tiempo trascurrido</param>
		public void Update(float elapsedTime)
		{
			// Nothing advances while the game is paused or the front slot is empty.
			if (!Game.options.paused && unitType[0] != Game.OperaUnitType.None)
			{
				UISpriteUnit unitT = iTime.GetUnit(0);
				// Completion is checked before adding time, so a unit finishes on the frame after
				// time reaches _totalTime.
				if (time >= _totalTime)
				{
					unitT.U1 = 0;
					unitT.V1 = 0.9f;
					unitT.U2 = 1;
					unitT.V2 = 1;
					if(onUnitConstructed!=null)
						onUnitConstructed(this, unitType[0]);
					NextUnit(0);	
				}
				else
				{
					time += elapsedTime;
					float section = 1.0f / 10.0f;
					float partDuration = (_totalTime / 10);
					float remainingTime = _totalTime-time;
					// The frame index counts down with the remaining time. With _totalTime 20,
					// each tenth is 2 s. At time 5, 15 s remain, so part 7 is shown, which is V
					// from 0.7 to 0.8.
					int actualPart = (int)FMath.Floor(remainingTime / partDuration);
					unitT.U1 = 0;
					unitT.V1 = section * actualPart;
					unitT.U2 = 1;
					unitT.V2 = section * (actualPart+1);
				}
			}
		}
		#endregion
	}
}
