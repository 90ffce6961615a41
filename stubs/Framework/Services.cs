// Stand-in for the BDD framework's tracing, context and attachment services, and for the engine's other services, which stay empty here.
using System;
using TechTalk.SpecFlow.Analytics;
using TechTalk.SpecFlow.Bindings;
using TechTalk.SpecFlow.CucumberMessages;
using TechTalk.SpecFlow.ErrorHandling;
using TechTalk.SpecFlow.Events;
using TechTalk.SpecFlow.Plugins;
using TechTalk.SpecFlow.Tracing;

namespace TechTalk.SpecFlow.Tracing
{
    public interface ITraceListener
    {
        void WriteTestOutput(string message);
        void WriteToolOutput(string message);
    }

    public class DefaultListener : ITraceListener
    {
        public void WriteTestOutput(string message)
        {
            Console.WriteLine(message);
        }

        public void WriteToolOutput(string message)
        {
            Console.WriteLine("-> " + message);
        }
    }

    public interface IStepFormatter
    {
    }

    public interface ITestTracer
    {
    }
}

namespace TechTalk.SpecFlow.Infrastructure
{
    public interface IContextManager
    {
        FeatureContext FeatureContext { get; set; }
        ScenarioContext ScenarioContext { get; set; }
        ScenarioStepContext StepContext { get; set; }
    }

    /// <summary>
    /// These are plain settable properties here, whereas the framework's context manager creates
    /// the feature, scenario and step contexts itself in its initialize and cleanup calls.
    /// </summary>
    public class ContextManager : IContextManager
    {
        public FeatureContext FeatureContext { get; set; }
        public ScenarioContext ScenarioContext { get; set; }
        public ScenarioStepContext StepContext { get; set; }
    }

    public interface ISpecFlowAttachmentHandler
    {
        void AddAttachment(string filePath);
    }

    public class SpecFlowAttachmentHandler : ISpecFlowAttachmentHandler
    {
        private readonly ITraceListener _traceListener;

        public SpecFlowAttachmentHandler(ITraceListener traceListener)
        {
            _traceListener = traceListener;
        }

        public void AddAttachment(string filePath)
        {
            _traceListener.WriteToolOutput("Attachment '" + filePath + "' added");
        }
    }

    public interface IStepDefinitionMatchService
    {
    }

    public interface IObsoleteStepHandler
    {
    }

    public interface ITestObjectResolver
    {
    }

    /// <summary>
    /// Implements every service that the engine takes and does not call, so that the container can
    /// build the engine.
    /// </summary>
    public class EmptyServices : IStepFormatter, ITestTracer, IErrorProvider, IStepArgumentTypeConverter, IBindingInvoker, IStepDefinitionMatchService, IObsoleteStepHandler, ICucumberMessageSender, ITestResultFactory, ITestPendingMessageFactory, ITestUndefinedMessageFactory, ITestRunResultCollector, IAnalyticsEventProvider, IAnalyticsTransmitter, ITestRunnerManager, IRuntimePluginTestExecutionLifecycleEventEmitter, ITestThreadExecutionEventPublisher, ITestObjectResolver
    {
    }
}

namespace TechTalk.SpecFlow
{
    public interface ITestRunnerManager
    {
    }
}

namespace TechTalk.SpecFlow.ErrorHandling
{
    public interface IErrorProvider
    {
    }
}

namespace TechTalk.SpecFlow.Events
{
    public interface ITestThreadExecutionEventPublisher
    {
    }
}

namespace TechTalk.SpecFlow.Analytics
{
    public interface IAnalyticsEventProvider
    {
    }

    public interface IAnalyticsTransmitter
    {
    }
}

namespace TechTalk.SpecFlow.CucumberMessages
{
    public interface ICucumberMessageSender
    {
    }

    public interface ITestResultFactory
    {
    }

    public interface ITestPendingMessageFactory
    {
    }

    public interface ITestUndefinedMessageFactory
    {
    }

    public interface ITestRunResultCollector
    {
    }
}
