/*
 * Checks MruManager's list in a registry key unique to each test under the current user, and
 * deletes the key afterwards.
 */
using System;
using Evdador.Forms;
using Microsoft.Win32;
using Xunit;

namespace Podium.Tests.Forms
{
    public class MruManagerTests : IDisposable
    {
        readonly string m_location = @"Software\PodiumTestsMru-" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(m_location, false);
        }

        [Fact]
        public void KeepsTheMostRecentFirstCappedAndDeletes()
        {
            MruManager mru = new MruManager(m_location);
            mru.MaxItems = 3;
            foreach (string path in new[] { "a.pod", "b.pod", "c.pod", "d.pod", "b.pod" })
                mru.AddItemToMruList(path);

            // Trace with a cap of 3: after d the list is d, c, b, and a is dropped. Adding b again
            // moves it to the front instead of adding a duplicate, giving b, d, c.
            Assert.Equal(new[] { "b.pod", "d.pod", "c.pod" }, mru.GetMruList());

            mru.DeleteItemFromMruList("d.pod");
            // A new manager on the same key proves the deletion was stored, not only held in
            // memory.
            Assert.Equal(new[] { "b.pod", "c.pod" }, new MruManager(m_location).GetMruList());
        }
    }
}
