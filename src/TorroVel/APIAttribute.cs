using System;

namespace TorroVel
{
    /// <summary>
    /// Marks a request class with the server method it calls. The path is relative to the queue's base URL,
    /// e.g. "game/common/registerCustomEvent". A persisted request is also written to storage when queued
    /// and stays there until the server accepts it, so it is sent again after the next login if the app
    /// closes or the network fails first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class APIAttribute : Attribute
    {
        public APIAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// What the server method does, for whoever reads the request class.
        /// </summary>
        public string description { get; set; }

        public bool persisted { get; set; }
    }
}
