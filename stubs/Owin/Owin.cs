// Stand-in for the NuGet packages Owin and Microsoft.Owin (not served here) for TELRANOR:
// the start-up types (IAppBuilder, OwinStartupAttribute, PathString) and the per-request OWIN context,
// hosted on System.Web by OwinHttpModule.
using System;
using System.Collections.Generic;
using System.Web;
using Microsoft.Owin.Host.SystemWeb;
using Microsoft.Owin.Security;

namespace Owin
{
    /// <summary>
    /// Only Properties exists in this stub; the package's IAppBuilder also has Use, Build and New.
    /// </summary>
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }
    }
}

namespace Microsoft.Owin.Builder
{
    public class AppBuilder : global::Owin.IAppBuilder
    {
        private readonly IDictionary<string, object> properties = new Dictionary<string, object>(StringComparer.Ordinal);
        public IDictionary<string, object> Properties { get { return properties; } }
    }
}

namespace Microsoft.Owin
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType)
        {
            StartupType = startupType;
        }

        public Type StartupType { get; private set; }
    }

    public struct PathString
    {
        private readonly string value;

        public PathString(string value)
        {
            if (!string.IsNullOrEmpty(value) && value[0] != '/')
                throw new ArgumentException("The path in 'value' must start with '/'.", "value");
            this.value = value;
        }

        public string Value { get { return value; } }
        public bool HasValue { get { return !string.IsNullOrEmpty(value); } }
    }

    /// <summary>
    /// This IOwinContext lacks the Request, Response, TraceOutput and Set members that the
    /// package's interface has.
    /// </summary>
    public interface IOwinContext
    {
        IAuthenticationManager Authentication { get; }
        IDictionary<string, object> Environment { get; }
        T Get<T>(string key);
    }

    /// <summary>One per request (kept in HttpContext.Items). Objects registered with CreatePerOwinContext are
    /// made on first Get and disposed with the context at the end of the request.</summary>
    public class OwinContext : IOwinContext, IDisposable
    {
        private readonly IDictionary<string, object> environment = new Dictionary<string, object>(StringComparer.Ordinal);
        private readonly List<IDisposable> created = new List<IDisposable>();
        private readonly IAuthenticationManager authentication;

        internal OwinContext(HttpContextBase httpContext)
        {
            HttpContext = httpContext;
            environment["System.Web.HttpContextBase"] = httpContext;
            authentication = new AuthenticationManager(this);
        }

        internal HttpContextBase HttpContext { get; private set; }
        public IAuthenticationManager Authentication { get { return authentication; } }
        public IDictionary<string, object> Environment { get { return environment; } }

        public T Get<T>(string key)
        {
            object value;
            if (environment.TryGetValue(key, out value)) return (T)value;
            var factory = OwinAppState.FindFactory(key);
            if (factory == null) return default(T);
            value = factory(this);
            environment[key] = value;
            var disposable = value as IDisposable;
            if (disposable != null) created.Add(disposable);
            return (T)value;
        }

        public void Dispose()
        {
            for (var i = created.Count - 1; i >= 0; i--)
            {
                try { created[i].Dispose(); } catch (ObjectDisposedException) { }
            }
            created.Clear();
        }
    }
}

namespace System.Web
{
    public static class HttpContextBaseExtensions
    {
        internal const string ItemKey = "owin.Context";

        public static Microsoft.Owin.IOwinContext GetOwinContext(this HttpContextBase context)
        {
            if (context == null) throw new ArgumentNullException("context");
            var owin = context.Items[ItemKey] as Microsoft.Owin.OwinContext;
            // A context is created on demand here, unlike Microsoft.Owin.Host.SystemWeb, which
            // throws InvalidOperationException when the request has no OWIN environment.
            if (owin == null)
            {
                owin = new Microsoft.Owin.OwinContext(context);
                context.Items[ItemKey] = owin;
            }
            return owin;
        }
    }

    public static class HttpContextExtensions
    {
        public static Microsoft.Owin.IOwinContext GetOwinContext(this HttpContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            return new HttpContextWrapper(context).GetOwinContext();
        }
    }
}
