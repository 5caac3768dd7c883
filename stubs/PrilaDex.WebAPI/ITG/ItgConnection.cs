// Stand-in for the FK engine's ITG interchange (a host program not available here): the connection pool.
using System;
using System.Threading;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;

namespace PrilaDex.WebAPI.ITGConnection.Interfaces
{
    public interface IItgConnectionPool
    {
        void PerformAction(Action<IInterchangeService> action, CancellationToken cancellationToken = default);
    }
}

namespace PrilaDex.WebAPI.ITGConnection.Objects
{
    using PrilaDex.WebAPI.ITGConnection.Interfaces;

    /// <summary>Runs each action in a new session of the in-memory FK engine.</summary>
    public class ItgConnectionPool : IItgConnectionPool
    {
        public void PerformAction(Action<IInterchangeService> action, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            action(new InterchangeService());
        }
    }
}
