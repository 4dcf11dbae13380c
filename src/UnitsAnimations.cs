/*
 * Draws one animated army unit as a UI widget and runs its combat state. Reload picks sounds and a
 * sprite sheet from static tables built in the static constructor, then lays out the body sprite,
 * a profession effect sprite and a two-part life bar. Callers request Walk, Stay or Attack, and
 * OnUpdate advances the frames and applies the last requested state through SetState when each
 * cycle ends. Damage rolls attack values scaled by shared Game tables and passes them to
 * TakeDamage on a Building or another unit; a unit's TakeDamage shrinks and recolors its life bar
 * and switches it to Die at zero life. Death, selection by touch and reaching the right edge are
 * reported through three events whose handlers are also kept in lists so they can be cleared.
 */
namespace MELTAZO {
	public class UnitsAnimations : Sce.PlayStation.HighLevel.UI.Widget {
		/// <summary>
		/// Attack sounds, one per opera and unit type, read in Reload at index 4 * opera + unit, so
		/// opera 1 with unit 2 reads entry 6.
		/// </summary>
		static Music.SFXSong[] songs;
		
		/// <summary>
		/// Sprite sheet paths indexed [opera, unit * 2 + alternative], so each unit type has a base
		/// column with its alternative right after it.
		/// </summary>
		static string[,] opera_unit;
		
		/// <summary>
		/// Effect sprite sheets indexed by ProfessionType, each holding EffectAnimSteps frames side
		/// by side.
		/// </summary>
		static Sce.PlayStation.HighLevel.UI.ImageAsset[] effects;
		
		/// <summary>
		/// Shared by every unit. Damage reads the weather multiplier from column weather * 2 of
		/// Game.operaWeatherMultiplier, and TakeDamage reads it from column weather * 2 + 1.
		/// </summary>
		public static Game.WeatherType weather;
		
		protected Music.SFXSong attackSound = Music.SFXSong.None;
		
		protected Music.SFXSong dieSound = Music.SFXSong.None;
		
		protected Music.SFXSong hitSound = Music.SFXSong.None;
		/// <summary>
		/// Body sprite. Its sheet is 6 frames wide and 4 animation rows high, with one row per
		/// OperaUnitAnimationType value.
		/// </summary>
		private Sce.PlayStation.HighLevel.UI.UISprite sprite = new Sce.PlayStation.HighLevel.UI.UISprite (1);
		
		/// <summary>
		/// Time into the current animation cycle. OnUpdate scales its growth by the profession
		/// Animate multiplier, and SetState resets it to 0.
		/// </summary>
		private float _curr_time = 0f;
		
		/// <summary>
		/// Length of one animation cycle, in the units of OnUpdate's elapsedTime. When it is
		/// reached, the pending state is applied.
		/// </summary>
		private float AnimationTime = 500f;
		
		/// <summary>
		/// Frame columns per row of the body sheet. OnUpdate maps time onto columns 0 to
		/// AnimationSteps - 1.
		/// </summary>
		private int AnimationSteps = 6;
		
		private int alternative = 0;
		
		private int EffectAnimSteps = 4;
		
		/// <summary>
		/// EffectElapsedTime wraps every EffectAnimationTime to loop the effect frames.
		/// TotalEffectElapsedTime keeps running until it passes TotalEffectAnimationTime, and then
		/// the effect ends.
		/// </summary>
		private float EffectElapsedTime = 0f;
		
		private float TotalEffectElapsedTime = 0f;
		
		private float EffectAnimationTime = Timings.PROFESSION_EFFECT_ANIMATION_TIME;
		
		private float TotalEffectAnimationTime = Timings.PROFESSION_EFFECT_TOTAL_TIME;
		private Sce.PlayStation.HighLevel.UI.UISprite effect = new Sce.PlayStation.HighLevel.UI.UISprite (1);
		
		/// <summary>
		/// Active profession effect. Its entry in Game.professionEffectMultipliers scales damage
		/// dealt, damage taken and animation speed.
		/// </summary>
		public Game.ProfessionType AlterationEffect = Game.ProfessionType.None;
		/// <summary>
		/// Two units: unit 0 is the black backing strip, and unit 1 is the fill that TakeDamage
		/// shrinks and recolors.
		/// </summary>
		private Sce.PlayStation.HighLevel.UI.UISprite lifeHint = new Sce.PlayStation.HighLevel.UI.UISprite (2);
		private Sce.PlayStation.HighLevel.UI.UIColor red_life = new Sce.PlayStation.HighLevel.UI.UIColor (1f, 0f, 0f, 1f);
		
		private Sce.PlayStation.HighLevel.UI.UIColor green_life = new Sce.PlayStation.HighLevel.UI.UIColor (0f, 1f, 0f, 1f);
		
		private Sce.PlayStation.HighLevel.UI.UIColor yellow_life = new Sce.PlayStation.HighLevel.UI.UIColor (1f, 1f, 0f, 1f);
		
		private Game.OperaType opera;
		
		private Game.OperaUnitType unit;
		
		/// <summary>
		/// Scale applied to the frame size of the body, the effect and the life bar height.
		/// </summary>
		protected float scale_xy;
		private int life = 0;
		
		/// <summary>
		/// The setter changes only the number. The life bar is redrawn only by TakeDamage and
		/// RestoreLife.
		/// </summary>
		public int Life { get {  return this.life; } set {  this.life = value; } }
		
		public int Alternative { get {  return this.alternative; } }
		
		public Game.OperaType OperaType { get {  return this.opera; } }
		
		public Game.OperaUnitType UnitType { get {  return this.unit; } }
		
		private event UnitEvent onDead;
		
		/// <summary>
		/// Parallel list of every handler added through OnDead, so ClearOnDead can remove them
		/// without callers keeping references. A handler added twice is stored twice and removed
		/// once per entry.
		/// </summary>
		private System.Collections.Generic.List<UnitEvent> on_dead_handlers = new System.Collections.Generic.List<UnitEvent>();
		
		public event UnitEvent OnDead {
			add { this.onDead += value; on_dead_handlers.Add(value); }
			remove { this.onDead -= value; on_dead_handlers.Remove(value); }
		}
		
		/// <summary>
		/// Removing each stored handler from the delegate leaves onDead null, so RaiseOnDead
		/// becomes a no-op.
		/// </summary>
		public void ClearOnDead() {
			foreach (var x in on_dead_handlers)
				this.onDead -= x;
			on_dead_handlers.Clear();
		}
		
		/// <summary>
		/// SetState calls this through a DelayedExecutor once the Die animation time has passed,
		/// not at the moment life reaches zero.
		/// </summary>
		public void RaiseOnDead() {
			if (this.onDead != null)
				this.onDead(this);
		}
		
		private event UnitEvent onSelected;
		
		private System.Collections.Generic.List<UnitEvent> on_selected_handlers = new System.Collections.Generic.List<UnitEvent>();
		
		public event UnitEvent OnSelected {
			add { this.onSelected += value; on_selected_handlers.Add(value); }
			remove { this.onSelected -= value; on_selected_handlers.Remove(value); }
		}
		
		public void ClearOnSelected() {
			foreach (var x in on_selected_handlers)
				this.onSelected -= x;
			on_selected_handlers.Clear();
		}
		
		/// <summary>
		/// Raised from OnTouchEvent on a primary touch Down.
		/// </summary>
		public void RaiseOnSelected() {
			if (this.onSelected != null)
				this.onSelected(this);
		}
		private event UnitEvent onEndOfOpera;
		
		/// <summary>
		/// Raised when the Opera comes to the end.
		/// </summary>
		/// <remarks>
		/// Used to check for end_of_game events.
		/// Update allways the handler of this event in
		/// order operas to be checked one by one.
		/// </remarks>
		private System.Collections.Generic.List<UnitEvent> on_end_of_opera_handlers = new System.Collections.Generic.List<UnitEvent>();
		
		/// <summary>
		/// Uses the same handler bookkeeping as OnDead. It is raised from OnUpdate once the unit
		/// moves past its parent's right edge.
		/// </summary>
		public event UnitEvent OnEndOfOpera {
			add { this.onEndOfOpera += value; on_end_of_opera_handlers.Add(value); }
			remove { this.onEndOfOpera -= value; on_end_of_opera_handlers.Remove(value); }
		}
		
		public void ClearOnEndOfOpera() {
			foreach (var x in on_end_of_opera_handlers)
				this.onEndOfOpera -= x;
			on_end_of_opera_handlers.Clear();
		}
		
		/// <summary>
		/// OnUpdate calls this on every update while its end condition holds, so handlers run again
		/// each time unless they remove themselves or change that condition.
		/// </summary>
		public void RaiseOnEndOfOpera() {
			if (this.onEndOfOpera != null)
				this.onEndOfOpera(this);
		}
		
		protected UnitsAnimations(MenuBase container, 
			Game.OperaType opera,
			Game.OperaUnitType unit,
			int alternative_unit = 0,
			float scale_xy = 1.5f) {
			// All setup is done by the virtual Reload, so a subclass override shapes construction
			// too.
			this.Reload(container, opera, unit, alternative_unit, scale_xy);
		}
		
		/// <summary>
		/// The row being played. RequestedState is the one applied when the current cycle ends.
		/// </summary>
		public Game.OperaUnitAnimationType State { get {  return this._state; } }
		
		public Game.OperaUnitAnimationType RequestedState { get {  return this._last_req_state; } }

		private Game.OperaUnitAnimationType _state;
		
		private Game.OperaUnitAnimationType _last_req_state;
		
		/// <summary>
		/// Picks the sounds, slices the sheet into 6 by 4 frames, sizes the widget to one scaled
		/// frame and centers it in the viewport, then places the effect sprite and life bar
		/// relative to that size.
		/// </summary>
		protected virtual void Reload(MenuBase container, 
			Game.OperaType opera,
			Game.OperaUnitType unit,
			int alternative_unit = 0,
			float scale_xy = 1.5f) {
			// SetState ignores calls while in Die, so _state is set first. Without this, a unit
			// reloaded after dying would keep its death row.
			this._state = Game.OperaUnitAnimationType.Walk;
			this.SetState(Game.OperaUnitAnimationType.Walk);
			System.Random rnd = new System.Random();
			// Picks one of the 8 consecutive SFXSong values starting at Shout1. The upper bound of
			// Random.Next is exclusive.
			this.dieSound = (Music.SFXSong)rnd.Next(0, 8) + (int)Music.SFXSong.Shout1;
			// Opera and unit are combined as 4 * opera + unit, so unit 3 of opera 2 reads entry
			// 11.
			this.attackSound = songs[4 * (int)opera + (int)unit];
			// Picks one of the 9 consecutive SFXSong values starting at Hit1.
			this.hitSound = (Music.SFXSong)rnd.Next(0, 9) + (int)Music.SFXSong.Hit1;
			this.opera = opera;
			this.unit = unit;

			this.scale_xy = scale_xy;
			this.alternative = alternative_unit;
            // Uses column unit * 2 + alternative_unit, so unit 1 with alternative 1 uses column 3.
            sprite.Image = container.LoadImage(opera_unit[(int)opera, (int)unit * 2 + alternative_unit]);
            sprite.ShaderType = Sce.PlayStation.HighLevel.UI.ShaderType.Texture;
            sprite.SetPosition(0f, 0f);
            // Each frame is one sixth of the sheet width and one quarter of its height. A 600 by
            // 400 sheet gives 100 by 100 frames, drawn 150 by 150 at scale 1.5.
            int image_width = sprite.Image.Width / 6;
            int image_height = sprite.Image.Height / 4;
            Sce.PlayStation.HighLevel.UI.UISpriteUnit sprite0 = this.sprite.GetUnit(0);
            sprite0.SetPosition(0f, 0f);
            sprite0.SetSize(image_width * scale_xy, image_height * scale_xy);
            // Starts on the first frame of the first row. OnUpdate overwrites these coordinates on
            // every update.
            sprite0.U1 = 0f;
            sprite0.V1 = 0f;
            sprite0.U2 = (1f / 6f);
            sprite0.V2 = (1f / 4f);
            this.SetSize(image_width * scale_xy, image_height * scale_xy);
            this.SetPosition(AppMain.viewport.Width / 2f - this.Width / 2f, AppMain.viewport.Height / 2f - this.Height / 2f);
            RootUIElement.AddChildLast(sprite);
            effect.ShaderType = Sce.PlayStation.HighLevel.UI.ShaderType.Texture;
            Sce.PlayStation.HighLevel.UI.UISpriteUnit effect0 = effect.GetUnit(0);
            // The effect is sized from the first effect sheet and centered horizontally on the
            // unit, with its middle on the widget's top edge.
            effect0.SetSize(effects[0].Width * scale_xy / EffectAnimSteps, effects[0].Height * scale_xy);
            effect.SetPosition(this.Width / 2f - effect0.Width / 2f, -effect0.Height / 2f);
            effect.Visible = false;
            this.RootUIElement.AddChildLast(this.effect);
            Game.UnitStat stat = Game.unitStats[(int)opera, (int)unit];
            this.life = stat.Life;
            Sce.PlayStation.HighLevel.UI.UISpriteUnit lifeBarBack = lifeHint.GetUnit(0);
            Sce.PlayStation.HighLevel.UI.UISpriteUnit lifeBarFill = lifeHint.GetUnit(1);
            lifeBarBack.SetSize(this.Width, 4f * scale_xy);
            lifeBarBack.SetPosition(0f, 0f);
            lifeBarBack.Color = new Sce.PlayStation.HighLevel.UI.UIColor(0f, 0f, 0f, 1f);
            lifeBarFill.Color = green_life;
            lifeBarFill.SetSize(this.Width, 2f * scale_xy);
            lifeBarFill.SetPosition(0f, 1f * scale_xy);
            // The bar sits directly above the effect sprite. Since effect.Y is minus half the
            // effect height, the bar is drawn above the widget's top.
            this.lifeHint.SetPosition(0f, this.effect.Y - lifeBarBack.Height);
            this.lifeHint.Visible = Game.options.GameLife;
            this.RootUIElement.AddChildLast(this.lifeHint);
		}
		
		/// <summary>
		/// Switches the body row and restarts the cycle, except once in Die, which is final. Each
		/// case then sets the next request: Attack plays its sound and requests Stay, while Walk
		/// and Stay both request Walk, so after one Stay cycle the unit walks unless asked
		/// otherwise.
		/// </summary>
		private void SetState(Game.OperaUnitAnimationType anim) {
			if (this._state == Game.OperaUnitAnimationType.Die) 
				return;
			int int_anim = (int)(anim);
			Sce.PlayStation.HighLevel.UI.UISpriteUnit sprite0 = sprite.GetUnit(0);
            // The row index comes from the enum value, so a value of 2 selects V from 0.5 to 0.75.
            sprite0.V1 = 0.25f * int_anim;
            sprite0.V2 = 0.25f * (int_anim + 1);
			this._curr_time = 0f;
			this._state = anim;
			switch (anim) {
			case Game.OperaUnitAnimationType.Die:
				Music.PlaySound(this.dieSound);
				// Death is reported after one AnimationTime so the Die row can play first.
				Sce.PlayStation.HighLevel.UI.DelayedExecutor.CreateAndStart(this.AnimationTime, () => { this.RaiseOnDead(); });
				break;
			case Game.OperaUnitAnimationType.Attack:
				Music.PlaySound(this.attackSound);
				this.Stay();
				break;
			case Game.OperaUnitAnimationType.Walk:
				this.Walk();
				break;
			case Game.OperaUnitAnimationType.Stay:
				this.Walk();
				break;
			}
		}
		
		/// <summary>
		/// Stay, Walk and Attack only record a request. It takes effect when OnUpdate finishes the
		/// current cycle.
		/// </summary>
		public void Stay() {
			this._last_req_state = Game.OperaUnitAnimationType.Stay;
		}
		
		public void Walk() {
			this._last_req_state = Game.OperaUnitAnimationType.Walk;
		}
		
		public void Attack() {
			this._last_req_state = Game.OperaUnitAnimationType.Attack;
		}
		
		private static System.Random randomizer;
		
		/// <summary>
		/// Rolls a value in [MinAttack, MaxAttack), since Random.Next excludes its upper bound. The
		/// roll is scaled by the profession damage multiplier, the attacker weather column and a
		/// difficulty multiplier, and the product is truncated to int. Buildings always receive
		/// paralize true.
		/// </summary>
		public void Damage(Building who) {
			Game.UnitStat stat = Game.unitStats[(int)this.opera, (int)this.unit];
			int damage = randomizer.Next(stat.MinAttack, stat.MaxAttack);
			
			Game.EffectMultiplier m = Game.professionEffectMultipliers[(int)AlterationEffect];
		
			// Column weather * 2 is the attacker's multiplier. TakeDamage reads column weather * 2
			// + 1 for the defender.
			float weather_multiplier = Game.operaWeatherMultiplier[(int)OperaType,((int)weather << 1) + 0];
			
			// Every num_cities (22) won cities moves to the next pair of difficulty entries. 30 won
			// cities with difficulty 1 gives index 2 + 1 = 3. This pairing assumes difficulty is 0
			// or 1.
			int weigth = (Game.profile[Game.active_profile].WonCities / (int)Game.CityName.num_cities) << 1;
			float d_multi = Game.DifficultyLevelMultiplier[weigth + (int)Game.profile[Game.active_profile].difficulty];
			
			damage = (int)(damage * m.Damage * weather_multiplier * d_multi);
		
			who.TakeDamage(damage, true);
		}
		
		/// <summary>
		/// Unit-against-unit damage has no attacker weather factor, but the target still applies
		/// its own in TakeDamage. For example, a roll of 10 with multipliers 1.2 and 1.5 gives 18.
		/// </summary>
		public void Damage(UnitsAnimations who, bool paralize) {
			Game.UnitStat stat = Game.unitStats[(int)this.opera, (int)this.unit];
			int damage = randomizer.Next(stat.MinAttack, stat.MaxAttack);
			
			Game.EffectMultiplier m = Game.professionEffectMultipliers[(int)AlterationEffect];
		
			int weigth = (Game.profile[Game.active_profile].WonCities / (int)Game.CityName.num_cities) << 1;
			float d_multi = Game.DifficultyLevelMultiplier[weigth + (int)Game.profile[Game.active_profile].difficulty];
			
			damage = (int)(damage * m.Damage * d_multi);
		
			who.TakeDamage(damage, paralize);
		}
		
		/// <summary>
		/// Resets life to the unit's full stat value and redraws a full-width green bar. It does
		/// not change the animation state.
		/// </summary>
		protected void RestoreLife() {
			this.life = Game.unitStats[(int)OperaType, (int)UnitType].Life;
			Sce.PlayStation.HighLevel.UI.UISpriteUnit lifeBarFill = lifeHint.GetUnit(1);
			lifeBarFill.SetSize(Width, lifeBarFill.Height);
			lifeBarFill.Color = green_life;
		}
		
		/// <summary>
		/// Ignored once the unit is dying or out of life. Otherwise the damage is scaled again by
		/// the profession TakeDamage multiplier and the defender weather column. The bar width is
		/// Width times life over full life: 25 of 100 life gives a quarter-width red bar, above 0.7
		/// it is green, and above 0.3 yellow.
		/// </summary>
		protected void TakeDamage(int damage, bool paralize) {
			if (this._state == Game.OperaUnitAnimationType.Die) 
				return;
			if (this.life <= 0) 
				return;

			Music.PlaySound(this.hitSound);

			float weather_multiplier = Game.operaWeatherMultiplier[(int)OperaType,((int)weather << 1) + 1];

			Game.EffectMultiplier m = Game.professionEffectMultipliers[(int)AlterationEffect];
			
			damage = (int)(damage * m.TakeDamage * weather_multiplier);
			
			this.life -= damage;
			
			Game.UnitStat stat = Game.unitStats[(int)this.OperaType, (int)this.UnitType];
			// Life can go below zero here, which makes the ratio negative until the Die branch
			// below resets the bar size.
			float ratio = (float)this.life / stat.Life;
			
			Sce.PlayStation.HighLevel.UI.UISpriteUnit lifeBarFill = lifeHint.GetUnit(1);
			lifeBarFill.SetSize(Width * ratio, lifeBarFill.Height);
			
			if (ratio > 0.7f)
				lifeBarFill.Color = green_life;
			else if (ratio > 0.3f)
				lifeBarFill.Color = yellow_life;
			else
				lifeBarFill.Color = red_life;
			
			if (this.life <= 0) {
				this.SetState(Game.OperaUnitAnimationType.Die);
				lifeBarFill.SetSize(0f, this.Height);
			} else if (paralize) {
				// Paralysis sets the Stay row directly instead of going through SetState, so no
				// sound plays and the pending request is kept. The unit resumes that request after
				// one full cycle.
				this._state = Game.OperaUnitAnimationType.Stay;
				this._curr_time = 0f;
			}
		}
		
		protected override void OnUpdate(float elapsedTime) {
			base.OnUpdate(elapsedTime);
			// This is updated before the pause check, so toggling the option shows even while
			// paused.
			this.lifeHint.Visible = Game.options.GameLife;
			if (Game.options.paused) 
				return;
			
			#region End opera occured
			Sce.PlayStation.HighLevel.UI.Widget parent = this.Parent;
			Game.Profile profile = Game.profile[Game.active_profile];
			// Only a base unit (alternative 0) of the profile's own opera ends the opera, once its
			// left edge passes the parent's width.
			if (parent.Width < this.X && profile.opera == this.opera && this.alternative == 0) {
				this.RaiseOnEndOfOpera();
				this.Visible = false;
			}
			#endregion
			
			#region Animate state
			if (this._curr_time < this.AnimationTime) {
				Game.EffectMultiplier m = Game.professionEffectMultipliers[(int)AlterationEffect];
				// Dying animations run at normal speed whatever the profession effect.
				float effect_multiplier = this.State != Game.OperaUnitAnimationType.Die ? m.Animate : 1f;
				this._curr_time += elapsedTime * effect_multiplier;
				if (this._curr_time >= this.AnimationTime) {
					// SetState resets _curr_time, so the next cycle starts. In Die the time stays
					// at or past AnimationTime, this block stops running and the last frame is
					// held.
					this.OnAnimationEnd(this._state);
					if (this._state != Game.OperaUnitAnimationType.Die)
						this.SetState(this._last_req_state);
				}
			}
			// Maps time onto columns 0 to 5. With AnimationTime 500, t = 250 gives (int)2.5 = 2,
			// and column 5 is reached only at t = 500, which a held Die frame shows.
			int animation_frame = (int)(this._curr_time / AnimationTime * (AnimationSteps - 1));
			Sce.PlayStation.HighLevel.UI.UISpriteUnit sprite0 = this.sprite.GetUnit(0);
			sprite0.U1 = (1f / 6f) * animation_frame;
			sprite0.U2 = (1f / 6f) * (animation_frame + 1);
			sprite0.V1 = (1f / 4f) * (int)this._state;
			sprite0.V2 = (1f / 4f) * ((int)this._state + 1);
			#endregion
			
			#region Animate profession effect
			this.TotalEffectElapsedTime += elapsedTime;
			this.EffectElapsedTime += elapsedTime;
			// Wrapping to 0 restarts the effect frame loop.
			if (this.EffectElapsedTime > this.EffectAnimationTime)
				this.EffectElapsedTime = 0f;
			float scale = 1f / EffectAnimSteps;
			// The cycle is cut into EffectAnimSteps slices. With 4 steps and a cycle of 400, 250
			// elapsed gives step 2 and U from 0.5 to 0.75.
			float step = Sce.PlayStation.Core.FMath.Floor(EffectElapsedTime / (EffectAnimationTime / EffectAnimSteps));
			Sce.PlayStation.HighLevel.UI.UISpriteUnit effect0 = this.effect.GetUnit(0);
			effect0.U1 = scale * (step);
			effect0.V1 = 0f;
			effect0.U2 = scale * (step + 1);
			effect0.V2 = 1f;
			// Runs on every update after the total time has passed, hiding the effect and clearing
			// AlterationEffect until ApplyEffect resets the total.
			if (this.TotalEffectElapsedTime> this.TotalEffectAnimationTime)
				this.EndEffect();
			#endregion
		}
	
		/// <summary>
		/// Hook for subclasses, called with the state that just finished each time a cycle
		/// completes, before the pending state is applied. For Die it is called once.
		/// </summary>
		protected virtual void OnAnimationEnd(Game.OperaUnitAnimationType anim) {
		}
		
		protected override void OnTouchEvent(Sce.PlayStation.HighLevel.UI.TouchEventCollection touchEvents) {
			base.OnTouchEvent(touchEvents); // that's important if you want to handle also touch events or touch gestures

			// handle a simple touch event
			switch (touchEvents.PrimaryTouchEvent.Type) {
			case Sce.PlayStation.HighLevel.UI.TouchEventType.Down:
				this.RaiseOnSelected();
				break;
			}
		}
		
		/// <summary>
		/// Swaps in the profession's sheet, shows its first frame and restarts the total timer.
		/// EffectElapsedTime is not reset, so the frame loop continues from its current position.
		/// </summary>
		public virtual void ApplyEffect(Game.ProfessionType profession) {
			this.effect.Image = effects[(int)profession];
			Sce.PlayStation.HighLevel.UI.UISpriteUnit effect0 = effect.GetUnit(0);
			effect0.U1 = 0f;
			effect0.V1 = 0f;
			effect0.U2 = 1f / EffectAnimSteps;
			effect0.V2 = 1f;
			this.effect.Visible = true;
			this.AlterationEffect = profession;
			this.TotalEffectElapsedTime = 0f;
		}
		
		public virtual void EndEffect() {
			this.effect.Visible = false;
			// Setting None makes the multiplier lookups use the None entry again.
			this.AlterationEffect = Game.ProfessionType.None;
		}
	
		/// <summary>
		/// Turns the unit left or right.
		/// </summary>
		/// <param name='dir'>
		/// Direction 1 for Forward.
		/// Direction -1 for Back.
		/// </param>
		public virtual void SetDirection(int dir = 1) {
			// Scaling X by -1 flips the sprite around its origin so it extends to the left.
			// Shifting it right by one frame width keeps it in the same box. Values other than 1
			// and -1 leave the sprite unchanged.
			if (dir == -1) {
				Sce.PlayStation.HighLevel.UI.UISpriteUnit sprite0 = sprite.GetUnit(0);
				sprite.Transform3D = Sce.PlayStation.Core.Matrix4.Scale(-1f, 1f, 1f);
	            sprite.SetPosition(sprite0.Width, 0f);
			} else if (dir == 1) {
				sprite.Transform3D = Sce.PlayStation.Core.Matrix4.Identity;
				sprite.SetPosition(0f, 0f);
			}
		}
		
		/// <summary>
		/// Builds the shared tables once, before first use of the type. The effect images are
		/// loaded here, and the same randomizer serves the Damage rolls of every unit.
		/// </summary>
		static UnitsAnimations() {
			UnitsAnimations.songs = new Music.SFXSong[]{
				Music.SFXSong.None,   Music.SFXSong.NinjaStar1,
				Music.SFXSong.None,   Music.SFXSong.Blunderbuss3,
				Music.SFXSong.None,   Music.SFXSong.Blunderbuss1,
				Music.SFXSong.None,   Music.SFXSong.Bull,
				Music.SFXSong.None,   Music.SFXSong.NinjaStar2,
				Music.SFXSong.None,   Music.SFXSong.Bull,
				Music.SFXSong.None,   Music.SFXSong.Arrow1,
				Music.SFXSong.None,   Music.SFXSong.None,
				Music.SFXSong.None,   Music.SFXSong.None,
				Music.SFXSong.None,   Music.SFXSong.Arrow2,
				Music.SFXSong.None,   Music.SFXSong.Blunderbuss3,
			};
			// Rows are operas and columns are unit * 2 + alternative, matching the lookup in
			// Reload.
			string[,] opera_unit = new string[5, 8];
			opera_unit[0, 0] = "/Application/Assets/images/armies/army_butterfly/units/butterfly_infantry.png";
			opera_unit[0, 1] = "/Application/Assets/images/armies/army_butterfly/units/butterfly_infantry_alt.png";
			opera_unit[0, 2] = "/Application/Assets/images/armies/army_butterfly/units/butterfly_archer.png";
			opera_unit[0, 3] = "/Application/Assets/images/armies/army_butterfly/units/butterfly_archer_alt.png";
			opera_unit[0, 4] = "/Application/Assets/images/armies/army_butterfly/units/butterfly_cavalry.png";
			opera_unit[0, 5] = "/Application/Assets/images/armies/army_butterfly/units/butterfly_cavalry_alt.png";
			opera_unit[0, 6] = "/Application/Assets/images/armies/army_butterfly/units/butterfly_siege.png";
			opera_unit[0, 7] = "/Application/Assets/images/armies/army_butterfly/units/butterfly_siege_alt.png";
			opera_unit[1, 0] = "/Application/Assets/images/armies/army_carmen/units/carmen_infantry.png";
			opera_unit[1, 1] = "/Application/Assets/images/armies/army_carmen/units/carmen_infantry_alt.png";
			opera_unit[1, 2] = "/Application/Assets/images/armies/army_carmen/units/carmen_archer.png";
			opera_unit[1, 3] = "/Application/Assets/images/armies/army_carmen/units/carmen_archer_alt.png";
			opera_unit[1, 4] = "/Application/Assets/images/armies/army_carmen/units/carmen_cavalry.png";
			opera_unit[1, 5] = "/Application/Assets/images/armies/army_carmen/units/carmen_cavalry_alt.png";
			opera_unit[1, 6] = "/Application/Assets/images/armies/army_carmen/units/carmen_siege.png";
			opera_unit[1, 7] = "/Application/Assets/images/armies/army_carmen/units/carmen_siege_alt.png";
			opera_unit[2, 0] = "/Application/Assets/images/armies/army_aida/units/aida_infantry.png";
			opera_unit[2, 1] = "/Application/Assets/images/armies/army_aida/units/aida_infantry_alt.png";
			opera_unit[2, 2] = "/Application/Assets/images/armies/army_aida/units/aida_archer.png";
			opera_unit[2, 3] = "/Application/Assets/images/armies/army_aida/units/aida_archer_alt.png";
			opera_unit[2, 4] = "/Application/Assets/images/armies/army_aida/units/aida_cavalry.png";
			opera_unit[2, 5] = "/Application/Assets/images/armies/army_aida/units/aida_cavalry_alt.png";
			opera_unit[2, 6] = "/Application/Assets/images/armies/army_aida/units/aida_siege.png";
			opera_unit[2, 7] = "/Application/Assets/images/armies/army_aida/units/aida_siege_alt.png";
			opera_unit[3, 0] = "/Application/Assets/images/armies/army_valkiria/units/valkiria_infantry.png";
			opera_unit[3, 1] = "/Application/Assets/images/armies/army_valkiria/units/valkiria_infantry_alt.png";
			opera_unit[3, 2] = "/Application/Assets/images/armies/army_valkiria/units/valkiria_archer.png";
			opera_unit[3, 3] = "/Application/Assets/images/armies/army_valkiria/units/valkiria_archer_alt.png";
			opera_unit[3, 4] = "/Application/Assets/images/armies/army_valkiria/units/valkiria_cavalry.png";
			opera_unit[3, 5] = "/Application/Assets/images/armies/army_valkiria/units/valkiria_cavalry_alt.png";
			opera_unit[3, 6] = "/Application/Assets/images/armies/army_valkiria/units/valkiria_siege.png";
			opera_unit[3, 7] = "/Application/Assets/images/armies/army_valkiria/units/valkiria_siege_alt.png";
			opera_unit[4, 0] = "/Application/Assets/images/armies/army_salome/units/salome_infantry.png";
			opera_unit[4, 1] = "/Application/Assets/images/armies/army_salome/units/salome_infantry_alt.png";
			opera_unit[4, 2] = "/Application/Assets/images/armies/army_salome/units/salome_archer.png";
			opera_unit[4, 3] = "/Application/Assets/images/armies/army_salome/units/salome_archer_alt.png";
			opera_unit[4, 4] = "/Application/Assets/images/armies/army_salome/units/salome_cavalry.png";
			opera_unit[4, 5] = "/Application/Assets/images/armies/army_salome/units/salome_cavalry_alt.png";
			opera_unit[4, 6] = "/Application/Assets/images/armies/army_salome/units/salome_siege.png";
			opera_unit[4, 7] = "/Application/Assets/images/armies/army_salome/units/salome_siege_alt.png";
			UnitsAnimations.opera_unit = opera_unit;
			UnitsAnimations.effects = new Sce.PlayStation.HighLevel.UI.ImageAsset[]{ 
				new Sce.PlayStation.HighLevel.UI.ImageAsset("/Application/Assets/images/professions/prof_07.png", false), 
				new Sce.PlayStation.HighLevel.UI.ImageAsset("/Application/Assets/images/professions/prof_02.png", false), 
				new Sce.PlayStation.HighLevel.UI.ImageAsset("/Application/Assets/images/professions/prof_03.png", false), 
				new Sce.PlayStation.HighLevel.UI.ImageAsset("/Application/Assets/images/professions/prof_01.png", false),
				new Sce.PlayStation.HighLevel.UI.ImageAsset("/Application/Assets/images/professions/prof_06.png", false), 
				new Sce.PlayStation.HighLevel.UI.ImageAsset("/Application/Assets/images/professions/prof_05.png", false),
			};
			UnitsAnimations.randomizer = new System.Random();
		}
	}
}
