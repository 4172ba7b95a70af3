/*
 * Adds a filter on districts by their Active flag that also eager-loads each district's Province.
 */
using TELRANOR.Data.Infrastructure;
using TELRANOR.Model.Models;
using System.Collections.Generic;
using System.Linq;

namespace TELRANOR.Data.Repositories
{
    public class DistrictRepository : RepositoryBase<District>, IDistrictRepository
    {
        public DistrictRepository(IDbFactory dbFactory)
            : base(dbFactory)
        {
        }

        public IEnumerable<District> GetByActive(bool active)
        {
            // Include with a string path loads Province in the same query; the string must match
            // the navigation property name.
            var filter = DbContext.Districts.Include("Province").Where(g => g.Active == active);

            return filter;
        }
    }
}
