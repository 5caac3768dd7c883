// Stand-in for the PrilaDex WebAPI server's services (PrilaDex.WebAPI.Services: sign-in, current user, log, message bus; not available here): only what the module uses.
using System;
using PrilaDex.WebAPI.Base.Interfaces;

namespace PrilaDex.WebAPI.Services
{
    /// <summary>Sign-in stand-in: there is always a session; its client name comes from FKDOCS_CLIENT_NAME (default "PrilaDex").</summary>
    public class SessionFactory : ISessionFactory
    {
        public bool TryGetCurrentSession(out ISession session)
        {
            session = new Session(Environment.GetEnvironmentVariable("FKDOCS_CLIENT_NAME") ?? "PrilaDex");
            return true;
        }

        private class Session : ISession
        {
            public Session(string clientName)
            {
                ClientName = clientName;
            }

            public string ClientName { get; }
        }
    }

    /// <summary>Current user stand-in: the id comes from FKDOCS_USER_ID (default 1).</summary>
    public class CurrentUserService
    {
        public int GetCurrentUserId()
        {
            return int.TryParse(Environment.GetEnvironmentVariable("FKDOCS_USER_ID"), out var userId) ? userId : 1;
        }
    }

    public class ConsoleLogService : ILogService
    {
        public void Error(string message)
        {
            Console.Error.WriteLine($"ERROR {message}");
        }
    }

    public class ConsoleMessageBus : IMessageBus
    {
        public void SendMessage(enumMessageType messageType, string message)
        {
            Console.Error.WriteLine($"{messageType} {message}");
        }
    }
}
