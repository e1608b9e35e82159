// Namespaces the game names in using directives (BouquetFlowerWaterState.cs and
// BouquetTouchState.cs alias LanvaNor.Math but call nothing through it). Inside namespace
// LanvaNor a plain Math therefore means LanvaNor.Math, so code there writes System.Math.
namespace LanvaNor.Math
{
}

namespace LanvaNor.Support
{
}

namespace LanvaNor.Representation
{
}

namespace LanvaNor.Events
{
}

namespace LanvaNor.Graphics
{
}
