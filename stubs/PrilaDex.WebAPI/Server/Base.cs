// Stand-in for the PrilaDex WebAPI server's PrilaDex.WebAPI.Base (not available here): only what the module uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Linq;

namespace PrilaDex.WebAPI.Base.Interfaces
{
    public enum enumMessageType
    {
        Error,
        Info,
        Information,
        Informational
    }

    /// <summary>Server messages (logging, notifications).</summary>
    public interface IMessageBus
    {
        void SendMessage(enumMessageType messageType, string message);
    }

    public interface ILogService
    {
        void Error(string message);
    }

    /// <summary>Session of the signed-in client.</summary>
    public interface ISession
    {
        string ClientName { get; }
    }

    public interface ISessionFactory
    {
        bool TryGetCurrentSession(out ISession session);
    }
}

namespace PrilaDex.WebAPI.Base.Objects
{
    /// <summary>Hint of the HTTP answer that a handler puts into a result's metadata (key "HttpHint").</summary>
    public enum HttpHint
    {
        Created,
        DataValidation,
        DataValidationFkSetting,
        Conflict,
        ServerError
    }
}

namespace PrilaDex.WebAPI.Base.ExtensionMethods
{
    public static class Enum<T> where T : struct, Enum
    {
        /// <summary>Members of <typeparamref name="T"/> whose flags are all set in <paramref name="value"/> (a zero member always is).</summary>
        public static IEnumerable<Enum> GetFlags(T value)
        {
            return Enum.GetValues(typeof(T)).Cast<Enum>().Where(value.HasFlag);
        }
    }

    public static class DateTimeExt
    {
        /// <summary>The date when SQL Server's datetime can hold it, otherwise now.</summary>
        public static DateTime SafeSqlDateTimeOrNow(this DateTime? value)
        {
            return value.HasValue && value.Value >= SqlDateTime.MinValue.Value && value.Value <= SqlDateTime.MaxValue.Value
                ? value.Value
                : DateTime.Now;
        }
    }

    public static class StringExt
    {
        public static string SafeNull(this string value)
        {
            return value ?? string.Empty;
        }
    }

    public static class EnumExt
    {
        /// <summary>Description of the <typeparamref name="TAttribute"/> on the member (or on a member with the same value), else the member's name.</summary>
        public static string GetAttributeDescription<TAttribute>(this Enum value) where TAttribute : DescriptionAttribute
        {
            var attribute = value.GetType().GetFields()
                .Where(f => f.IsLiteral && Equals(f.GetValue(null), value))
                .Select(f => (TAttribute)Attribute.GetCustomAttribute(f, typeof(TAttribute)))
                .FirstOrDefault(a => a != null);

            return attribute?.Description ?? value.ToString();
        }
    }
}
