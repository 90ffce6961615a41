namespace TechTalk.SpecRun.SpecFlowPlugin.Runtime
{
    /// <summary>
    /// What the runner has set for the tests now running; every property reads the runner's
    /// current value afresh.
    /// </summary>
    internal class SpecFlowRunnerConnector
    {
        public ISpecRunner SpecRunner
        {
            get { return TechTalk.SpecRun.SpecRunner.Current; }
        }

        public string TestSourcePath
        {
            get { return TechTalk.SpecRun.SpecRunner.TestSourcePath; }
        }

        public bool IsDryRun
        {
            get { return TechTalk.SpecRun.SpecRunner.IsDryRun; }
        }
    }
}
