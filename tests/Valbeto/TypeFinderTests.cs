/*
 * Checks that FindType returns one instance for each class implementing the interface that can be
 * built without arguments, leaving out the abstract class and the one whose only constructor takes
 * an int.
 */
using System.Collections;
using Valbeto.Common.Components;
using Xunit;

namespace Tests.Valbeto
{
    public interface ISampleAddon { }
    public class FirstAddon : ISampleAddon { }
    public class SecondAddon : ISampleAddon { }
    public abstract class AbstractAddon : ISampleAddon { }
    public class AddonWithArguments : ISampleAddon { public AddonWithArguments(int x) { } }

    public class TypeFinderTests
    {
        [Fact]
        public void FindsOneInstanceOfEachCreatableImplementation()
        {
            ArrayList addons = new TypeFinder().FindType(typeof(ISampleAddon));

            Assert.Equal(2, addons.Count);
            Assert.Single(addons.ToArray(), a => a is FirstAddon);
            Assert.Single(addons.ToArray(), a => a is SecondAddon);
        }
    }
}
