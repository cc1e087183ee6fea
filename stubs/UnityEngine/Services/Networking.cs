// Stand-in for the UnityEngine.Networking namespace, written for this project (not Unity's code).
// The game only imports the namespace; this empty type makes it exist.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}
