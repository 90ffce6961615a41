/*
 * Implements SpecFlow's runtime provider by forwarding pending, inconclusive and ignored outcomes,
 * with their messages, to SpecRunner. It reports that fixture teardown is not delayed.
 */
using TechTalk.SpecFlow.UnitTestProvider;

namespace TechTalk.SpecRun.SpecFlowPlugin.Runtime
{
    public class SpecRunRuntimeProvider : IUnitTestRuntimeProvider
    {
        public void TestPending(string message)
        {
            SpecRunner.TestPending(message);
        }

        public void TestInconclusive(string message)
        {
            SpecRunner.TestInconclusive(message);
        }

        public void TestIgnore(string message)
        {
            SpecRunner.TestIgnored(message);
        }

        public bool DelayedFixtureTearDown
        {
            get { return false; }
        }
    }
}
