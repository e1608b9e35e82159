/*
 * A UIView created under the name activityIndicator; neither the style argument nor StartAnimating
 * changes it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LanvaNor;

namespace FlowerGarden
{
    public class UIActivityIndicatorView : UIView
    {
        public UIActivityIndicatorView(UIActivityIndicatorViewStyle style) : base("activityIndicator")
        {
        }

        public void StartAnimating()
        {
        }
    }
}
