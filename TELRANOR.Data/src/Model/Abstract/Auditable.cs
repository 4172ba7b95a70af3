/*
 * Base class for entities that carry creation, update and activation stamps. The dates are
 * nullable, but Active is a plain bool, so a new entity starts with Active false unless it is set.
 */
using System;

namespace TELRANOR.Model.Abstract
{
    public abstract class Auditable
    {
        public DateTime? CreateDate { get; set; }

        public string CreateBy { get; set; }

        public DateTime? UpdateDate { get; set; }

        public string UpdateBy { get; set; }

        public bool Active { get; set; }

        public DateTime? ActiveDate { get; set; }

        public string ActiveBy { get; set; }
    }
}
