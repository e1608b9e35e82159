/*
 * Holds only the selected segment index, with no drawing or input handling.
 */
using FlowerGarden;

namespace FlowerGarden
{
    public class UISegmentedControl 
    {
        public int selectedSegmentIndex;
        
        public UISegmentedControl()
        {
            
        }
    }
}
