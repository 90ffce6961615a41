/*
 * Contract for building step-binding trace details from SpecFlow's current context, with a check
 * that a matched binding exists.
 */
using TechTalk.SpecFlow.Infrastructure;
using TechTalk.SpecRun.Common;

namespace TechTalk.SpecRun.SpecFlowPlugin.Runtime
{
    internal interface IStepBindingInformationCollector
    {
        bool CanCollect(IContextManager contextManager);
        TraceEventStepBindingInformation Collect(IContextManager contextManager);
    }
}
