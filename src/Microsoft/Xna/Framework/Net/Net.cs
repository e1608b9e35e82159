namespace Microsoft.Xna.Framework.Net
{
	// Named only in using directives; the game uses no XNA networking.
}
