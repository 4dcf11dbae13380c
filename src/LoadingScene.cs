using System;



using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	/// <summary>
	/// Cuando se carga la partida aparece esta pantalla de carga <br/>
	/// (No aparece cuando se empieza una nueva partida)
	/// </summary>
	public class LoadingScene : MenuBase
	{
		/// <summary>
		/// Fondo de la pantalla de la carga
		/// </summary>
		ImageBox imb = new ImageBox();

		/// <summary>
		/// Texto que pone "Loading"
		/// </summary>
		Label text = new Label();

		/// <summary>
		/// Ciudad a cargar
		/// </summary>
		City city;

		/// <summary>
		/// Modo de juego
		/// </summary>
		bool survival;


		/// <summary>
		/// Scale used for the padding added under the caption's font height.
		/// </summary>
		float scale_xy = 1.5f;

		/// <summary>
		/// Constructor de la pantalla de carga
		/// </summary>
		/// <param name="city">Ciudad a cargar</param>
		/// <param name="Survival">Modo de juego</param>
		public LoadingScene(City city, bool Survival = false)
			: base("Unnamed Scene")
		{
			//Recogemos en que modo de juego nos encontramos
			survival = Survival;

			//Recogemos en que ciudad nos encontramos
			this.city = city;

			//Cargamos la imagen de fondo
			imb.Image = LoadImage("/Application/Assets/images/menu/credits/credits_background.png");

			//Cargamos el tama;o de la imagen de fondo
			imb.SetSize(AppMain.viewport.Width, AppMain.viewport.Height);

			//Aplicamos el "Crop" a la imagen de fondo en vez del "estiramiento"
			imb.ImageScaleType = ImageScaleType.AspectOutside;
			
			//Textos
			//Recogemos los caracteres de la letra 
			text.Font = Game.resource.font._15;
			
			//Cargamos el texto por defecto que es "Loading"
			text.Text = Game.localization.GetValue("Loading");

			//Cargamos el tamaño del texto
			text.SetSize(AppMain.viewport.Width, text.Font.GetFont().Metrics.Height + 5 * scale_xy * AppMain.SCALE_MULTIPLIER);
			
			//Alineamos el texto en el centro verticalmente
			text.VerticalAlignment = VerticalAlignment.Middle;
			
			//Alineamos el texto en el centro horizontalmente
			text.HorizontalAlignment = HorizontalAlignment.Center;
			
			//Cambiamos la posicion del texto a la parte inferior de la pantalla
			text.SetPosition(0, AppMain.viewport.Height / 5f * 4f * AppMain.SCALE_MULTIPLIER);
			//Cargamos en la ventana la imagen del fondo
			this.AddUIChild(imb);
			
			//Cargamos en la ventana el texto de carga
			this.AddUIChild(text);
		}

		/// <summary>
		/// Metodo que se ejecuta cuando se carga por completo la pantalla
		/// </summary>
		/// <param name="sender">Elemento que envia el mensaje de la carga por completo de la pantalla</param>
		/// <param name="e">Elemento con sus atributos</param>
		protected override void AfterFadeInEffects(object sender, EventArgs e)
		{
			//Cargamos sus atributos de elemento padre
			base.AfterFadeInEffects(sender, e);

			//Creamos la pantalla del juego basico
			GameBaseScene scene = new GameBaseScene (city, survival);

			//Se cambia a la pantalla del juego basico
			this.ChangeScene(() => { return scene; }, true);
		}
	}
}
