/*
 * Runs one booking scenario against the shared server with an admin client and a cra client. It
 * creates a config allowing one booking per slot and generates slots for two days. The admin then
 * books the first slot. The test checks that cra is refused while the slot is full, that moving
 * the booking frees the slot, that a limit of zero is refused on a booked slot, and that
 * cancelling frees the moved slot.
 */
using System;
using System.Linq;
using Xunit;

namespace Ixralia.Api.Tests
{
    /// <summary>
    /// Joins the xunit "server" collection, so the ServerFixture is injected and these tests do not
    /// run in parallel with other classes in that collection.
    /// </summary>
    [Collection("server")]
    public class AppointmentTests
    {
        private const string PmRole = "20100000-0000-4000-8000-000000000001";
        private readonly ServerFixture server;

        public AppointmentTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void FullSlotRefusesBookingUntilACancelFreesIt()
        {
            using (var admin = server.Client("admin", "Admin@123"))
            using (var cra = server.Client("cra", "Cra@123"))
            {
                admin.Post("/api/Appointment/SaveConfig", new { RoleId = PmRole, Name = "Dr Li", LimitNum = 1, Weekdays = "0,1,2,3,4,5,6", DaysAhead = 7 });
                string config = (string)admin.Get("/api/Appointment/ListConfig")["Body"]["List"].Single(c => (string)c["Name"] == "Dr Li")["Id"];
                DateTime day = DateTime.Today.AddDays(1);
                admin.Post("/api/Appointment/SaveAutoMain", new { AppointmentConfigId = config, StartDate = day, EndDate = day.AddDays(1) });
                var slots = admin.Post("/api/Appointment/ListMainConfig", new { AppointmentConfigId = config })["Body"]["List"].ToArray();
                // Two days with two slots each give 4; the last assertion confirms two slots on
                // the first day, so slots[0] and slots[1] are taken as that day's pair.
                Assert.Equal(4, slots.Length);
                string am = (string)slots[0]["Id"], pm = (string)slots[1]["Id"];
                Assert.Equal("Success", admin.Post("/api/Appointment/SaveItem", new { AppointmentMainId = am, NodeId = "visit-1" }).SubCode());
                // LimitNum 1 minus the one booking leaves 0 free, which is why the cra booking
                // that follows fails.
                Assert.Equal(0, (int)admin.Get("/api/Appointment/GetSurplusNum?id=" + am)["Body"]["Num"]);
                Assert.Equal("Failure", cra.Post("/api/Appointment/SaveItem", new { AppointmentMainId = am }).SubCode());
                var mine = admin.Get("/api/Appointment/GetUserAppointment?nodeId=visit-1")["Body"]["Entity"];
                Assert.Equal(1, (int)mine["PointTime"]);
                Assert.Equal("Administrator", (string)admin.Get("/api/Appointment/GetUserInfo?id=" + (string)mine["Id"])["Body"]["Entity"]["UserName"]);
                Assert.Equal("Success", admin.Get("/api/Appointment/GetUserInfo?id=none").SubCode());
                var dayItems = admin.Post("/api/Appointment/ListItemOne", new { day.Year, day.Month, day.Day })["Body"];
                Assert.Equal("Administrator", (string)dayItems["ListM"].Single()["UserName"]);
                // Moving the admin's booking to pm brings am back to 1 free, and that is what lets
                // the cra booking on am succeed next.
                Assert.Equal("Success", admin.Post("/api/Appointment/AppoinmentItemAdjust", new { Id = (string)mine["Id"], AppointmentMainId = pm }).SubCode());
                Assert.Equal(1, (int)admin.Get("/api/Appointment/GetSurplusNum?id=" + am)["Body"]["Num"]);
                Assert.Equal("Success", cra.Post("/api/Appointment/SaveItem", new { AppointmentMainId = am }).SubCode());
                Assert.Equal("Failure", admin.Post("/api/Appointment/SaveMain", new { Items = new[] { new { Id = am, LimitNum = 0 } } }).SubCode());
                // Cancelling the moved booking returns pm to its limit of 1, and visit-1 then
                // reports no appointment.
                Assert.Equal("Success", admin.Post("/api/Appointment/AppoinmentItemEsc", new { Id = (string)mine["Id"] }).SubCode());
                Assert.Equal(1, (int)admin.Get("/api/Appointment/GetSurplusNum?id=" + pm)["Body"]["Num"]);
                Assert.False((bool)admin.Get("/api/Appointment/CheckAppointment?nodeId=visit-1")["Body"]["Entity"]["IsAppointment"]);
                Assert.Equal(2, admin.Get($"/api/Appointment/ListAppoint?year={day.Year}&month={day.Month}")["Body"]["List"].Count(s => (int)s["Day"] == day.Day));
            }
        }
    }
}
