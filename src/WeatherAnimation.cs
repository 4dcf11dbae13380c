/*
 * Abstract UI element whose subclasses advance their own animation in Update.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
    public abstract class WeatherAnimation: UIElement
    {
         public abstract void Update(float elapsedTime);
      
    }
}
