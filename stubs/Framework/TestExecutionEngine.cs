// Stand-in for the BDD framework's test execution engine: runs a scenario's steps against the test assembly's step definitions.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using BoDi;
using TechTalk.SpecFlow.Analytics;
using TechTalk.SpecFlow.Bindings;
using TechTalk.SpecFlow.Configuration;
using TechTalk.SpecFlow.CucumberMessages;
using TechTalk.SpecFlow.ErrorHandling;
using TechTalk.SpecFlow.Events;
using TechTalk.SpecFlow.Plugins;
using TechTalk.SpecFlow.Tracing;
using TechTalk.SpecFlow.UnitTestProvider;

namespace TechTalk.SpecFlow.Infrastructure
{
    public interface ITestExecutionEngine
    {
        void OnFeatureStart(FeatureInfo featureInfo);
        void OnFeatureEnd();
        void OnScenarioInitialize(ScenarioInfo scenarioInfo);
        void OnScenarioStart();
        void Step(StepDefinitionKeyword stepDefinitionKeyword, string keyword, string text, string multilineTextArg, Table tableArg);
        void OnAfterLastStep();
        void OnScenarioEnd();
        void OnScenarioSkipped();
    }

    public class TestExecutionEngine : ITestExecutionEngine
    {
        private readonly SpecFlowConfiguration _specFlowConfiguration;
        private readonly IBindingRegistry _bindingRegistry;
        private readonly IUnitTestRuntimeProvider _unitTestRuntimeProvider;
        private readonly IContextManager _contextManager;
        private readonly IObjectContainer _testThreadContainer;
        private Exception _testError;
        private bool _hasUndefinedStep;

        public TestExecutionEngine(IStepFormatter stepFormatter, ITestTracer testTracer, IErrorProvider errorProvider, IStepArgumentTypeConverter stepArgumentTypeConverter, SpecFlowConfiguration specFlowConfiguration, IBindingRegistry bindingRegistry, IUnitTestRuntimeProvider unitTestRuntimeProvider, IContextManager contextManager, IStepDefinitionMatchService stepDefinitionMatchService, IBindingInvoker bindingInvoker, IObsoleteStepHandler obsoleteStepHandler, ICucumberMessageSender cucumberMessageSender, ITestResultFactory testResultFactory, ITestPendingMessageFactory testPendingMessageFactory, ITestUndefinedMessageFactory testUndefinedMessageFactory, ITestRunResultCollector testRunResultCollector, IAnalyticsEventProvider analyticsEventProvider, IAnalyticsTransmitter analyticsTransmitter, ITestRunnerManager testRunnerManager, IRuntimePluginTestExecutionLifecycleEventEmitter runtimePluginTestExecutionLifecycleEventEmitter, ITestThreadExecutionEventPublisher testThreadExecutionEventPublisher, ITestObjectResolver testObjectResolver = null, IObjectContainer testThreadContainer = null)
        {
            _specFlowConfiguration = specFlowConfiguration;
            _bindingRegistry = bindingRegistry;
            _unitTestRuntimeProvider = unitTestRuntimeProvider;
            _contextManager = contextManager;
            _testThreadContainer = testThreadContainer;
        }

        public virtual void OnTestRunStart()
        {
        }

        public virtual void OnTestRunEnd()
        {
        }

        public virtual void OnFeatureStart(FeatureInfo featureInfo)
        {
            _contextManager.FeatureContext = new FeatureContext { BindingCulture = new CultureInfo(featureInfo.Language) };
        }

        public virtual void OnFeatureEnd()
        {
        }

        public virtual void OnScenarioInitialize(ScenarioInfo scenarioInfo)
        {
            _contextManager.ScenarioContext = new ScenarioContext();
            _testError = null;
            _hasUndefinedStep = false;
        }

        public virtual void OnScenarioStart()
        {
        }

        public virtual void OnAfterLastStep()
        {
            if (_testError != null)
            {
                ExceptionDispatchInfo.Capture(_testError).Throw();
            }

            if (_hasUndefinedStep)
            {
                _unitTestRuntimeProvider.TestPending("No matching step definition found for one or more steps.");
            }
        }

        public virtual void OnScenarioEnd()
        {
        }

        public virtual void OnScenarioSkipped()
        {
            _unitTestRuntimeProvider.TestIgnore("Scenario ignored");
        }

        protected virtual void OnBlockStart(ScenarioBlock block)
        {
        }

        protected virtual void OnBlockEnd(ScenarioBlock block)
        {
        }

        protected virtual void OnStepStart()
        {
        }

        protected virtual void OnStepEnd()
        {
        }

        /// <summary>
        /// This is empty here, so no hooks run, whereas the framework's engine runs the bound hooks
        /// of the given type from this method.
        /// </summary>
        protected virtual void FireScenarioEvents(HookType bindingEvent)
        {
        }

        public virtual void InvokeHook(IBindingInvoker invoker, IHookBinding hookBinding, HookType hookType)
        {
        }

        public virtual void Step(StepDefinitionKeyword stepDefinitionKeyword, string keyword, string text, string multilineTextArg, Table tableArg)
        {
            // And and But keep the current block; any other keyword starts its own block.
            var scenarioContext = _contextManager.ScenarioContext;
            if (stepDefinitionKeyword != StepDefinitionKeyword.And && stepDefinitionKeyword != StepDefinitionKeyword.But)
            {
                var block = (ScenarioBlock)Enum.Parse(typeof(ScenarioBlock), stepDefinitionKeyword.ToString());
                if (block != scenarioContext.CurrentScenarioBlock)
                {
                    OnBlockEnd(scenarioContext.CurrentScenarioBlock);
                    scenarioContext.CurrentScenarioBlock = block;
                    OnBlockStart(block);
                }
            }

            var stepDefinitionType = (StepDefinitionType)Enum.Parse(typeof(StepDefinitionType), scenarioContext.CurrentScenarioBlock.ToString());
            var stepInstance = new StepInstance { StepDefinitionType = stepDefinitionType, Keyword = keyword, Text = text, MultilineTextArgument = multilineTextArg, TableArgument = tableArg };
            // This takes the first definition of the step's type whose match spans the whole text.
            // The framework's engine uses its step definition match service instead and reports
            // ambiguous matches rather than picking one.
            var binding = _bindingRegistry.StepDefinitions.FirstOrDefault(definition => definition.StepDefinitionType == stepDefinitionType && definition.Regex.Match(text).Value == text);
            var match = binding == null ? null : new BindingMatch(binding);
            _contextManager.StepContext = new ScenarioStepContext { StepInfo = new StepInfo { StepInstance = stepInstance, BindingMatch = match, StepDefinitionType = stepDefinitionType, Text = text, MultilineText = multilineTextArg, Table = tableArg } };
            OnStepStart();

            var traceListener = _testThreadContainer.Resolve<ITraceListener>();
            if (binding == null)
            {
                _hasUndefinedStep = true;
                traceListener.WriteToolOutput("No matching step definition found for the step: " + keyword + text);
            }
            else if (_testError == null)
            {
                try
                {
                    var method = binding.Method.MethodInfo;
                    var groups = binding.Regex.Match(text).Groups;
                    // Each capture group is converted with Convert.ChangeType in the feature
                    // culture, for example "3" becomes 3. The framework uses its step argument
                    // type converter instead, which also applies step argument transformations and
                    // tables.
                    var arguments = method.GetParameters().Select((parameter, index) => Convert.ChangeType(groups[index + 1].Value, parameter.ParameterType, _contextManager.FeatureContext.BindingCulture)).ToArray();
                    ExecuteStepMatch(match, arguments, out var duration);
                    traceListener.WriteToolOutput("done: " + method.Name + "(" + string.Join(", ", arguments) + ")");
                    if (_specFlowConfiguration.TraceTimings)
                    {
                        traceListener.WriteToolOutput("duration: " + duration.TotalSeconds.ToString("F3") + "s");
                    }
                }
                catch (Exception exception)
                {
                    _testError = (exception as TargetInvocationException)?.InnerException ?? exception;
                    traceListener.WriteToolOutput("error: " + _testError.Message);
                }
            }

            OnStepEnd();
            _contextManager.StepContext = null;
        }

        protected virtual void ExecuteStepMatch(BindingMatch match, object[] arguments, out TimeSpan duration)
        {
            var method = ((MethodBinding)match.StepBinding).Method.MethodInfo;
            var stopwatch = Stopwatch.StartNew();
            method.Invoke(_testThreadContainer.Resolve(method.DeclaringType), arguments);
            duration = stopwatch.Elapsed;
        }
    }
}
