/*
 * Returns a new, empty AppointmentModel list on every call to getDataForAppointments.
 */
using System.Collections.Generic;
using TalmeDor.UK.Models;
using TalmeDor.UK.Resx;

namespace TalmeDor.UK.Views
{
    class dummypage
    {
        public List<AppointmentModel> getDataForAppointments()
        {
            List<AppointmentModel> Appoimentlist = new List<AppointmentModel>();

            return Appoimentlist;
        }
    }
}
