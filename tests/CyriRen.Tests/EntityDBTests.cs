namespace CyriRen.Tests
{
    using System.IO;
    using Xunit;

    [Collection("Engine")]
    public class EntityDBTests : EngineDir
    {
        /// <summary>
        /// Classes are found by name in the assemblies the Universe names, internal ones too, and
        /// they are the very types the running code uses; abstract and nested classes are not made.
        /// </summary>
        [Fact]
        public void EntitiesAreMadeByClassName()
        {
            Entity Design = Entity.Make("DesignGroup");
            Entity Viewer = Entity.Make("CollisionViewer");

            Assert.Same(typeof(DesignGroup), Design.GetType());
            Assert.Equal("CollisionViewer", Viewer.GetType().Name);
            Assert.IsType<TestBody>(Entity.Make("TestBody"));
            Assert.Equal("TestBody", new TestBody().EntityType);
            Assert.Null(Entity.Make("Entity"));
            Assert.Null(Entity.Make("NestedBody"));
            Assert.Null(Entity.Make("TestOuter"));
            Assert.Null(Entity.Make("NoSuchThing"));
        }

        /// <summary>
        /// In a build where the engine is not a separate CyriRen.dll, the Universe names a file
        /// that is not there, and a file may not be an assembly at all.
        /// </summary>
        [Fact]
        public void MissingOrBadSourcesAreSkipped()
        {
            EntityDB.AddEntitySource(Path.Combine(Dir, "CyriRen.dll"));
            EntityDB.AddEntitySource(Write("Broken.dll", "not an assembly"));

            Assert.IsType<TestBody>(Entity.Make("TestBody"));
        }
    }
}
