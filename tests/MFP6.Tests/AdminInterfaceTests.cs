using System.Linq;
using MFPAdminInterface;
using Xunit;

namespace MFP6.Tests
{
    public class AdminInterfaceTests
    {
        [Fact]
        public void FolderTreeEnumeratesDirectChildrenWithParents()
        {
            var root = new MyTreeNode<string>("root");
            var a = root.AddChild("a");
            root.AddChild("b");
            a.AddChild("a1");

            Assert.Equal(new[] { "a", "b" }, root.Select(n => n.Name).ToArray());
            Assert.Same(root, a.Parent);
            Assert.Equal("a1", a.Single().Name);
            Assert.Same(a, a.Single().Parent);
        }
    }
}
