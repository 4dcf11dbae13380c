/*
 * An ImageBox that cycles through a frame array on each update. Each frame gets an equal share of
 * AnimTime, and the timer wraps to zero when it reaches AnimTime.
 */
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class ImageAnimation : ImageBox
	{
		private ImageAsset[] _frames = null;
		private float _animTime = 1000f;
		private float _elapsedTime = 0;
		
		public ImageAnimation ()
		{
		}
		
		public ImageAsset[] Frames{
			set{
				_frames = value;
				if(_frames!=null)
				{
					// Assigning frames shows the first one at once, so the box is not empty before
					// the first update.
					Image = _frames[0];
				}
			}
			get{
				return _frames;
			}
		}
		
		public float AnimTime{
			set{
				_animTime = value;
			}
			get{
				return _animTime;
			}
		}
		
		protected override void OnUpdate (float elapsedTime)
		{
			base.OnUpdate (elapsedTime);
			
			_elapsedTime += elapsedTime;
			if(_elapsedTime>=_animTime)
				_elapsedTime = 0f;
			
			
			int frames = _frames.Length;
			float length = _animTime/frames;//frame length
			
			// Example: 4 frames over 1000 give 250 per frame, so an elapsed time of 600 selects
			// index 2.
			int index = (int)(_elapsedTime/length);
			
			Image = _frames[index];
			
		}
		
	}
}
