/*
 * Checks that a sender's availability is unknown (null) on arrival and becomes 1, with a green
 * light, after a one-second ping interval.
 */
using Xunit;

namespace brariNo.Tests
{
    public class AvailabilityTests
    {
        [Fact]
        public void EachSenderIsPingedEveryInterval()
        {
            FormHost.Persist(new lorreVioSettings { EnablePing = true, Interval = 1000, EnableArchive = true });
            using (FormHost host = new FormHost(freshSettings: false))
            {
                FormHost.Send("<13>Oct 11 22:14:15 host app: a sender to be pinged", "127.0.0.9");
                NetworkVitalsElement tile = null;
                Assert.True(FormHost.WaitUntil(() => (tile = host.Tile("127.0.0.9")) != null));
                Assert.Null(tile.Available);

                Assert.True(FormHost.WaitUntil(() => tile.Available == 1));
                Assert.True(host.Ui(() => FormHost.Shows(FormHost.Light(tile, "pictureBoxAvailability"), "light_green_on")));
            }
        }
    }
}
