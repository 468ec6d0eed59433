// Stand-in for XNA 3.1's networking (Microsoft.Xna.Framework.Net): the game names the namespace and calls nothing in it.
namespace Microsoft.Xna.Framework.Net
{
}
