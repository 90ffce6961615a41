/*
 * Builds SpecFlow's global container for this test assembly and checks two things: that the
 * SpecRun runtime plugin answers as the unit test runtime provider under the default key, the
 * "SpecRun" name and every "SpecRun+" combined name, and that trace timings end up switched off.
 */
using TechTalk.SpecFlow.Configuration;
using TechTalk.SpecFlow.Infrastructure;
using TechTalk.SpecFlow.UnitTestProvider;
using TechTalk.SpecRun.Common;
using TechTalk.SpecRun.SpecFlowPlugin.Runtime;
using Xunit;

namespace Tests
{
    public class PluginStartTests
    {
        [Fact]
        public void The_loaded_plugin_is_the_unit_test_provider_under_each_of_its_names_and_turns_timings_off()
        {
            var globalContainer = new ContainerBuilder().CreateGlobalContainer(typeof(PluginStartTests).Assembly);

            Assert.IsType<SpecRunRuntimeProvider>(globalContainer.Resolve<IUnitTestRuntimeProvider>());
            Assert.IsType<SpecRunRuntimeProvider>(globalContainer.Resolve<IUnitTestRuntimeProvider>("SpecRun"));
            // Every name in the list gives a key such as "SpecRun+" followed by that name, and
            // each key must resolve to the same provider type.
            foreach (var providerName in SupportedAdditionalUnitTestProviders.List)
            {
                Assert.IsType<SpecRunRuntimeProvider>(globalContainer.Resolve<IUnitTestRuntimeProvider>("SpecRun+" + providerName));
            }

            Assert.False(globalContainer.Resolve<SpecFlowConfiguration>().TraceTimings);
        }
    }
}
