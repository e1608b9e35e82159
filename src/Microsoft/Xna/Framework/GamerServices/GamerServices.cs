namespace Microsoft.Xna.Framework.GamerServices
{
	// Named only in using directives; the game uses no gamer services.
}
