namespace Microsoft.Xna.Framework.Storage
{
	// Named only in using directives; the game saves through files under the persistent data path.
}
