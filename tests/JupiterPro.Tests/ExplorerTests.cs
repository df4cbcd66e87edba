using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace JupiterPro.Tests
{
    /// <summary>The main window opened as Main opens it behind the licence check (jobs J01-J10).</summary>
    [Collection("Jupiter2003")]
    public class ExplorerTests
    {
        [Fact]
        public void Main_window_opens_with_the_seeded_modules()
        {
            using (Okna okna = new Okna())
            {
                Explorer e = Jupiter.Explorer();
                try
                {
                    Assert.True(e.Visible);
                    Assert.Empty(okna.Pokazane);
                }
                finally
                {
                    e.Close();
                }
            }
        }
    }
}
