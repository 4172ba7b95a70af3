/*
 * Builds the Autofac container behind the MVC dependency resolver, so controllers receive their
 * collaborators through constructors. Nearly everything is scoped per HTTP request, so all objects
 * resolved within one request share the same DbFactory, UnitOfWork and GDDbContext. This sharing
 * is what lets a service's Commit cover the changes made through its repositories.
 */
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using Autofac;
using Autofac.Integration.Mvc;
using AutoMapper;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.Owin.Security;
using TELRANOR.Data;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;
using TELRANOR.Web.App_Start;

namespace TELRANOR.Web
{
    public static class AutofacConfig
    {
        /// <summary>Every controller, repository and service, the unit of work, Identity and one AutoMapper configuration.</summary>
        public static IContainer Build()
        {
            var builder = new ContainerBuilder();
            var web = typeof(AutofacConfig).Assembly;
            var data = typeof(GDDbContext).Assembly;

            builder.RegisterControllers(web);
            builder.RegisterType<DbFactory>().As<IDbFactory>().InstancePerRequest();
            builder.RegisterType<UnitOfWork>().As<IUnitOfWork>().InstancePerRequest();
            // Types in the assembly that holds GDDbContext are picked up by name suffix and
            // registered under each interface they implement. A class whose name ends in neither
            // Repository nor Service is not registered.
            builder.RegisterAssemblyTypes(data)
                .Where(t => t.Name.EndsWith("Repository") || t.Name.EndsWith("Service"))
                .AsImplementedInterfaces().InstancePerRequest();

            builder.RegisterType<GDDbContext>().AsSelf().InstancePerRequest();
            builder.Register(c => new UserStore<ApplicationUser>(c.Resolve<GDDbContext>())).As<IUserStore<ApplicationUser>>().InstancePerRequest();
            builder.RegisterType<ApplicationUserManager>().AsSelf().InstancePerRequest();
            // Resolving this reads HttpContext.Current, so it only works while a web request is
            // running.
            builder.Register(c => HttpContext.Current.GetOwinContext().Authentication).As<IAuthenticationManager>().InstancePerRequest();
            builder.RegisterType<ApplicationSignInManager>().AsSelf().InstancePerRequest();

            // Profiles are scanned from the web assembly once, and the resulting mapper is a
            // single instance shared by all requests.
            var mapper = new MapperConfiguration(cfg => cfg.AddProfiles(web)).CreateMapper();
            builder.RegisterInstance(mapper).As<IMapper>();

            return builder.Build();
        }

        public static void Register()
        {
            DependencyResolver.SetResolver(new AutofacDependencyResolver(Build()));
        }
    }
}
