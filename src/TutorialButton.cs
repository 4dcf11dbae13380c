using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.UI;


namespace MELTAZO
{
	/// <summary>
	/// Boton utilizado en el tutorial que viene de activar o desactivar los textos del tutorial<br/>
	/// Hereda de "ImageBox" -> Basicamente un boton
	/// </summary>
	public class TutorialButton : ImageBox
	{
		#region Events
		/// <summary>
		/// Evento que se ejecuta cuando se pulsa en el texto "back"
		/// </summary>
		private ActionEvent onBackPressed;
		/// <summary>
		/// Event accessors are written out by hand with Delegate.Combine and Remove. Subscribing
		/// the same handler twice makes it run twice per tap.
		/// </summary>
		public event ActionEvent OnBackPressed { add { onBackPressed = (ActionEvent)Delegate.Combine(onBackPressed, value); } remove { onBackPressed = (ActionEvent)Delegate.Remove(onBackPressed, value); } }

		/// <summary>
		/// Evento que se ejecuta cuando se pulsa en el texto "skip"
		/// </summary>
		private ActionEvent onSkipPressed;
		public event ActionEvent OnSkipPressed { add { onSkipPressed = (ActionEvent)Delegate.Combine(onSkipPressed, value); } remove { onSkipPressed = (ActionEvent)Delegate.Remove(onSkipPressed, value); } }
		#endregion

		#region Don't like made made
		/// <summary>
		/// Imagen semitransparente color cyan que aparece
		/// cuando se pulsa el boton del tutorial
		/// </summary>
		ImageBox pressed = new ImageBox ();

		/// <summary>
		/// Label que muestra el texto "Back"
		/// </summary>
		Label back = new Label();

		/// <summary>
		/// Label que muestra el texto "Skip"
		/// </summary>
		Label skip = new Label ();

		/// <summary>
		/// Label que muestra el texto "Map"
		/// </summary>
		Label map = new Label ();

		#endregion

		#region Methods
		/// <summary>
		/// Turns the visibility of the Labels "back" and "skip"
		/// Es decir activa un texto y se desactiva el otro y viceversa
		/// </summary>
		public void TurnLabels()
		{
			//Turn the visibility of the labels texts
			back.Visible = !back.Visible;
			// Each label is flipped on its own and "Map" is left alone. If both start hidden, this
			// shows both at once, so callers that need exactly one caption use SkipText,
			// DefaultText or MapText instead.
			skip.Visible = !skip.Visible;
		}
		
		/// <summary>
		/// Activa el boton de skip y desactiva el de back.
		/// </summary>
		public void SkipText()
		{
			//Desactivamos "Back"
			back.Visible = false;

			//Activamos "Skip"
			skip.Visible = true;

			//Desactivamos "Map"
			map.Visible = false;
		}

		/// <summary>
		/// Activa el boton de back y desactiva el de skip.
		/// </summary>
		public void DefaultText()
		{
			//Activamos "Back"
			back.Visible = true;
			
			//Desactivamos "Skip"
			skip.Visible = false;

			//Desactivamos "Map"
			map.Visible = false;
		}

		/// <summary>
		/// Activa el boton de "Map" y desactiva el de "Skip" y "Back".
		/// </summary>
		public void MapText()
		{
		//Desactivamos "Back"
			back.Visible = false;
			
			//Desactivamos "Skip"
			skip.Visible = false;
			
			//Activamos "Map"
			map.Visible = true;
		}
		#endregion
		#region Constructor

		/// <summary>
		/// Constructor de la clase TutorialButton (<b>Hereda de ImageBox</b>)
		/// </summary>
		/// <param name="container">Ventana donde se inserta el Boton</param>
		/// <param name="scale_xy">Escala el tamaño del boton</param>
		public TutorialButton(MenuBase container, float scale_xy = 1.5f)
		{
			//Cogemos la imagen del boton
			Image = container.LoadImage("/Application/Assets/images/menu/choose_armie/boton_fondo.png");

			//Cambiamos el tamaño del boton
			SetSize(Image.Width * scale_xy, Image.Height * scale_xy);

			//Cambiamos su posicion a la esquina inferior derecha
			SetPosition(AppMain.viewport.Width - this.Width, AppMain.viewport.Height - this.Height);

			//Cogemos la imagen del color fantasmagorico cyan
			pressed.Image = container.LoadImage("/Application/Assets/images/menu/choose_armie/boton_estados.png");

			//Cambiamos el tamaño de la imagen
			int frameWidth = pressed.Image.Width / 2;
			// The state image holds two equal frames side by side, so one frame is half the width
			// and the full height.
			int frameHeight = pressed.Image.Height;

			//Hacemos que sea del mismo tamano del boton
			pressed.SetSize(frameWidth * scale_xy, frameHeight * scale_xy);
			
			//La ponemos en el centro
			pressed.SetPosition((this.Width / 2) - (pressed.Width / 2) + 1 * scale_xy, (this.Height / 2) - (pressed.Height / 2) + 1 * scale_xy);

			//Desactivamos el "TouchResponse" de la imagen semitransparente (El color cyan)
			pressed.TouchResponse=false;

			//Hacemos que se vea la mitad derecha de la imagen
			pressed.CropArea = new ImageRect(frameWidth, 0, frameWidth, frameHeight);

			//Desactivamos por defecto su visibilidad
			pressed.Visible=false;

			#region Text
			//Desactivamos el "TouchResponse" del texto
			back.TouchResponse = false;
			
			//Hacemos que el texto sea "Back"
			back.Text = Game.localization.GetValue("Back");
			
			//Alineamos todo el texto verticalmente por el centro
			back.VerticalAlignment = VerticalAlignment.Middle;
			
			//Alineamos todo el texto horizontalmente por el centro
			back.HorizontalAlignment = HorizontalAlignment.Center;

			//Obtenemos la fuente del texto
			back.Font = Game.resource.font._19;

			//Cambiamos la zona del texto
			back.SetSize(pressed.Width , pressed.Height); 

			//La ponemos en el centro
			back.SetPosition(pressed.X , pressed.Y); 
			#endregion

			#region Skip

			//Desactivamos el "TouchResponse" del texto
			skip.TouchResponse = false;
			
			//Hacemos que el texto sea "Skip"
			skip.Text = Game.localization.GetValue("Skip");

			//Obtenemos la fuente del texto
			skip.Font = back.Font;
			
			//Alineamos todo el texto verticalmente por el centro
			skip.VerticalAlignment = VerticalAlignment.Middle;
			
			//Alineamos todo el texto horizontalmente por el centro
			skip.HorizontalAlignment = HorizontalAlignment.Center;

			//Cambiamos la zona del texto
			skip.SetSize(pressed.Width , pressed.Height); 

			//La ponemos en el centro
			skip.SetPosition(pressed.X , pressed.Y); 


			#endregion

			#region Map

			//Desactivamos el "TouchResponse" del texto
			map.TouchResponse = false;
			
			//Hacemos que el texto sea "Map"
			map.Text = Game.localization.GetValue("Map");
			
			//Obtenemos la fuente del texto
			map.Font = back.Font;

			//Alineamos todo el texto verticalmente por el centro
			map.VerticalAlignment = VerticalAlignment.Middle;
			
			//Alineamos todo el texto horizontalmente por el centro
			map.HorizontalAlignment = HorizontalAlignment.Center;
			
			//Cambiamos la zona del texto
			map.SetSize(pressed.Width , pressed.Height); 
			
			//La ponemos en el centro
			map.SetPosition(pressed.X , pressed.Y); 
			#endregion

			//Desactivamos la visibilidad del texto "Skip" y "Map"
			skip.Visible = false;
			// Only "Back" starts visible, so a new button always opens in the DefaultText state.
			map.Visible = false;
			
			//Insertamos en la ventana el boton (compuesto por la imagen y los tres textos)
			AddChildLast(pressed);
			// Children draw in insertion order. The cyan highlight goes in first so the captions
			// are drawn over it, and the captions ignore touch so taps reach this button.
			AddChildLast(back);
			AddChildLast(skip);
			AddChildLast(map);
		}


		#endregion
		#region Events
		/// <summary>
		/// Evento que se ejecuta cuando el usuario hace un click en el boton
		/// </summary>
		/// <param name="touchEvents">Gestor de touch del boton</param>
		protected override void OnTouchEvent(TouchEventCollection touchEvents)
        {
			//Ejecutamos el metodo heredado del padre
            base.OnTouchEvent(touchEvents);
            
            //Recorremos todos los eventos que llegan al padre
            foreach (TouchEvent touchEvent in touchEvents)
            {
				//Obtenemos la posicion donde se ha pulsado
				Vector2 v = ConvertLocalToScreen(touchEvent.LocalPosition);

				//Si el usuario empieza a pulsar
				if(touchEvent.Type == TouchEventType.Down)
				{
					//Si el usario hace un touch dentro del boton "Cyan Button"
					if(pressed.HitTest(v))
					{
						//La activamos
						pressed.Visible = true;
					}
				}
				//Si el usuario levanta el dedo
				else if (touchEvent.Type == TouchEventType.Up)
				{
					//Si el usuario ha pulsado dentro de la imagen semitransparente (cyan) 
					//y esta tiene visibilidad
					if(pressed.HitTest(v) && pressed.Visible)
					{
						//Significa que pulsamos en el texto "back"
						if(onBackPressed!=null && back.Visible)
							onBackPressed();

						//Significa que pulsamos en el texto "skip" o "map"
						else if(onSkipPressed!=null && (skip.Visible ||  map.Visible))
							onSkipPressed();

						//Activamos o desactivamos el Texto
						//"Back" <-> "Skip"
						TurnLabels();
					}

					//Desactivamos la imagen semitransparente (cyan)
					pressed.Visible = false;
				}
           
            }
        }
		#endregion

	}
}
