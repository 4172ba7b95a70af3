// Stand-in for Autofac.Integration.Mvc (Autofac.Mvc5, not served here): an MVC dependency resolver with a
// per-request lifetime scope over the served Autofac 4.9.4.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using Autofac;
using Autofac.Builder;
using Autofac.Features.Scanning;
using Autofac.Core.Lifetime;

namespace Autofac.Integration.Mvc
{
    /// <summary>
    /// Outside a request, when HttpContext.Current is null, this stub hands back the root
    /// container; the package's resolver throws InvalidOperationException there instead.
    /// </summary>
    public class AutofacDependencyResolver : IDependencyResolver
    {
        private const string ScopeKey = "AutofacRequestScope";
        private readonly ILifetimeScope container;

        public AutofacDependencyResolver(ILifetimeScope container)
        {
            this.container = container;
        }

        public ILifetimeScope RequestLifetimeScope
        {
            get
            {
                var context = HttpContext.Current;
                if (context == null) return container;
                var scope = context.Items[ScopeKey] as ILifetimeScope;
                if (scope == null)
                {
                    scope = container.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag);
                    context.Items[ScopeKey] = scope;
                }
                return scope;
            }
        }

        public object GetService(Type serviceType)
        {
            return RequestLifetimeScope.ResolveOptional(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            var enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            return (IEnumerable<object>)RequestLifetimeScope.Resolve(enumerableType);
        }

        /// <summary>Disposes the request scope; called at the end of each request.</summary>
        public static void EndRequest(HttpContext context)
        {
            var scope = context?.Items[ScopeKey] as ILifetimeScope;
            if (scope == null) return;
            context.Items.Remove(ScopeKey);
            scope.Dispose();
        }
    }

    public static class RegistrationExtensions
    {
        public static IRegistrationBuilder<object, ScanningActivatorData, DynamicRegistrationStyle> RegisterControllers(this ContainerBuilder builder, params Assembly[] assemblies)
        {
            return builder.RegisterAssemblyTypes(assemblies)
                .Where(t => typeof(IController).IsAssignableFrom(t) && t.Name.EndsWith("Controller", StringComparison.Ordinal))
                .InstancePerRequest();
        }
    }
}
