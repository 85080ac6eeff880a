namespace CyriRen.Tests
{
    using System.IO;
    using Xunit;

    [Collection("Engine")]
    public class ShipSelectTests : EngineDir
    {
        public ShipSelectTests()
        {
            EntityDB.AddEntitySource(typeof(ShipSelect).Assembly.Location);
        }

        [Fact]
        public void CreateOpensTheBuilderOnTheNewShipSlot()
        {
            string Shown = null;
            bool Builder = false;
            new GameRun.Script()
                .Wait(3)
                .Do(G => Shown = (string)G.Find("Ship Name").Query("Text"))
                .Click("NewShip")
                .Wait(2)
                .Do(G => Builder = G.SB != null && G.SS == null)
                .Play();
            Assert.Equal("--New Ship--", Shown);
            Assert.True(Builder);
            Assert.True(File.Exists(IniName));
        }
    }
}
