/*
 * Declares a base class that only subclasses can construct.
 */
namespace FlowerGarden
{
    public class NonCopyable
    {
        protected NonCopyable() { }
        /// <summary>
        /// Private, so only code inside this class can call it.
        /// </summary>
        NonCopyable(NonCopyable source) { }
        ~NonCopyable() { }
    }
}
