/*
 * Declares an empty class whose constructor does nothing and that holds no state.
 */
namespace Invasion_Defender
{
    class Credits
    {
        public Credits()
        {
        }
    }
}
