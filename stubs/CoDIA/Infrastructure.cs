// Stand-in for the CoDIA host framework's infrastructure types (design by contract, logging, exceptions,
// localization, request ids, basic data types, service base types), written from how the OneClickPrint
// modules call them: called members only. Inside CoDIA.* namespaces `System` means CoDIA.System, hence global::.
using global::System;
using global::System.Collections.Generic;


namespace CoDIA.Infrastructure.DesignByContract
{
    /// <summary>Thrown when a contract is violated; deliberately not a CoDIAException.</summary>
    [Serializable]
    public class ContractException : global::System.Exception
    {
        public ContractException(string message) : base(message) { }
    }

    public static class DbC
    {
        public static void Require(object caller, bool condition, string message) { Check(caller, condition, message); }
        public static void Require(object caller, bool condition, Text.LazyString message) { Check(caller, condition, message?.ToString()); }
        public static void Assert(object caller, bool condition, string message) { Check(caller, condition, message); }
        public static void Ensure(object caller, bool condition, string message) { Check(caller, condition, message); }
        public static void Fail(object caller, string message) { Check(caller, false, message); }
        public static void Fail(object caller, string message, Exception innerException) { Check(caller, false, message + (innerException == null ? "" : " (" + innerException.Message + ")")); }

        public static void RequireParameterNotNull(object caller, params object[] values)
        {
            if (values == null) { Check(caller, false, "Parameter is null."); return; }
            for (int i = 0; i < values.Length; i++) Check(caller, values[i] != null, "Parameter " + i + " is null.");
        }

        public static void RequireParameterNotNull(object value) { Check(null, value != null, "Parameter is null."); }

        public static void RequireMemberNotNull(object caller, params object[] members)
        {
            if (members == null) { Check(caller, false, "Member is null."); return; }
            for (int i = 0; i < members.Length; i++) Check(caller, members[i] != null, "Member " + i + " is null.");
        }

        private static void Check(object caller, bool condition, string message)
        {
            if (condition) return;
            string text = (caller == null ? "" : (caller as string ?? (caller as Type ?? caller.GetType()).ToString()) + ": ") + message;
            Logging.Log.Error("DbC", text);
            throw new ContractException(text);
        }
    }
}

namespace CoDIA.Infrastructure.Logging
{
    /// <summary>A log sink: writes to standard error when CODIA_LOG is set.</summary>
    public static class Log
    {
        private static readonly bool enabled = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CODIA_LOG"));

        public static void Debug(object source, string message, Exception ex = null) { Write("DEBUG", source, message, ex); }
        public static void Info(object source, string message, Exception ex = null) { Write("INFO", source, message, ex); }
        public static void Warn(object source, string message, Exception ex = null) { Write("WARN", source, message, ex); }
        public static void Error(object source, string message, Exception ex = null) { Write("ERROR", source, message, ex); }

        private static void Write(string level, object source, string message, Exception ex)
        {
            if (enabled) Console.Error.WriteLine(level + " " + (source as string ?? source?.GetType().Name) + ": " + message + (ex == null ? "" : " (" + ex.Message + ")"));
        }

        public static class IsEnabledFor
        {
            public static bool Debug(object source) { return enabled; }
            public static bool Warn(object source) { return enabled; }
            public static bool Error(object source) { return enabled; }
            public static bool Trace(object source) { return enabled; }
        }
    }
}

namespace CoDIA.Infrastructure.Exceptions
{
    public enum ExceptionClassification { Success, Expected, ReadingResult, Error }

    /// <summary>A result code more often than a thrown exception; Success is the one successful instance.</summary>
    [Serializable]
    public class CoDIAException : Exception
    {
        public static readonly CoDIAException Success = new CoDIAException(ExceptionClassification.Success, "Success");

        public CoDIAException(string message) : this(ExceptionClassification.Error, message) { }
        public CoDIAException(string message, Exception innerException) : base(message, innerException) { Classification = ExceptionClassification.Error; }
        protected CoDIAException(ExceptionClassification classification, string message) : base(message) { Classification = classification; }

        public ExceptionClassification Classification { get; private set; }

        public bool IsSuccess() { return Classification == ExceptionClassification.Success; }
    }
}

namespace CoDIA.Infrastructure.Localization
{
    [Serializable]
    public class LocalizedString
    {
        public LocalizedString() { }

        public LocalizedString(string resourceNamespace, string id, string guid, string defaultText, string description, params object[] formatArgs)
        {
            ResourceNamespace = resourceNamespace; Id = id; Guid = guid; DefaultText = defaultText; Description = description; FormatArgs = formatArgs;
        }

        public string ResourceNamespace { get; set; }
        public string Id { get; set; }
        public string Guid { get; set; }
        public string DefaultText { get; set; }
        public string Description { get; set; }
        public object[] FormatArgs { get; set; }

        public override string ToString() { return ResourceManager.Format(DefaultText, FormatArgs); }
    }

    public interface IResourceManager
    {
        string GetString(LocalizedString text);
        string GetString(string resourceNamespace, string id, string guid, string defaultText, string description);
    }

    /// <summary>The host's resource manager: there are no translations here, so each text is its default text.</summary>
    public class ResourceManager : IResourceManager
    {
        public string GetString(LocalizedString text) { return text == null ? null : Format(text.DefaultText, text.FormatArgs); }

        public string GetString(string resourceNamespace, string id, string guid, string defaultText, string description)
        {
            return GetString(new LocalizedString(resourceNamespace, id, guid, defaultText, description));
        }

        internal static string Format(string text, object[] args)
        {
            if (text == null || args == null || args.Length == 0) return text;
            object[] values = Array.ConvertAll(args, a => a is LocalizedString ls ? (object)ls.ToString() : a);
            return string.Format(text, values);
        }
    }
}

namespace CoDIA.Infrastructure.Text
{
    public class LazyString
    {
        private readonly string[] parts;
        public LazyString(params string[] parts) { this.parts = parts; }
        public override string ToString() { return string.Concat(parts); }
    }
}

namespace CoDIA.Infrastructure.RequestIdentifiers
{
    public class RequestIdentifierFactory
    {
        private static int last;
        public int Create() { return global::System.Threading.Interlocked.Increment(ref last); }
    }
}

namespace CoDIA.BasicDataTypes
{
    /// <summary>Base of the values passed as service parameters; == compares by Equals.</summary>
    [Serializable]
    public abstract class ServiceParameterBase
    {
        public static bool operator ==(ServiceParameterBase a, ServiceParameterBase b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(ServiceParameterBase a, ServiceParameterBase b) { return !(a == b); }

        public override bool Equals(object obj) { return base.Equals(obj); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }
}

namespace CoDIA.Services.AbstractService
{
    public interface IAbstractServer { }
    public interface IAbstractClient { }
}

namespace CoDIA.Services.Implementation
{
    /// <summary>Base class of service objects.</summary>
    public abstract class ServiceBase { }
}
