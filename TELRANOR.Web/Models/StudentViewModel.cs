/*
 * Carries one student's editable data; place of residence is held as province, district and ward
 * ids plus a free-text street.
 */
using System;

namespace TELRANOR.Web.Models
{
    public class StudentViewModel
    {
        public int ID { get; set; }

        public string Code { get; set; }

        public string FullName { get; set; }

        public bool Male { get; set; }

        public DateTime BirthDay { get; set; }

        public string PhoneNumber { get; set; }

        public int ProvinceId { get; set; }

        public int DistrictId { get; set; }

        public int WardId { get; set; }

        public string Street { get; set; }

        public bool Active { get; set; }
    }
}
