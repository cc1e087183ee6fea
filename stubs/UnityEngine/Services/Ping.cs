// Stand-in for UnityEngine.Ping, written for this project (not Unity's code). It never touches the network:
// a loopback address (127.x.x.x, ::1, "localhost") answers 1 ms once the stand-in clock has moved on;
// any other address never answers (isDone false, time -1).
using System.Net;

namespace UnityEngine
{
    public sealed class Ping
    {
        readonly bool loopback;
        readonly float sentAt;

        public Ping(string address)
        {
            ip = address;
            loopback = address == "localhost" || (IPAddress.TryParse(address, out IPAddress parsed) && IPAddress.IsLoopback(parsed));
            sentAt = Time.realtimeSinceStartup;
        }

        public string ip { get; }

        public bool isDone => loopback && Time.realtimeSinceStartup > sentAt;

        public int time => isDone ? 1 : -1;
    }
}
