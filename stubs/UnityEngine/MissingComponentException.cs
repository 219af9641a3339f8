// Stand-in for Unity's MissingComponentException, thrown when a needed component is not on the object.
namespace UnityEngine
{
    public class MissingComponentException : System.Exception
    {
        public MissingComponentException(string message) : base(message) { }
    }
}
