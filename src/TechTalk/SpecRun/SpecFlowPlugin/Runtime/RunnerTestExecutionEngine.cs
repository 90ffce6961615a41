/*
 * Extends SpecFlow's test execution engine so that a dry run, as reported by the runner connector,
 * executes nothing. Every override checks the connector's IsDryRun flag each time it is called.
 * When the flag is set, lifecycle callbacks, hooks, scenario events and steps return before
 * reaching the base engine, and a step match reports zero duration. Otherwise each call passes
 * straight to the base implementation with the same arguments. The plugin registers this type as
 * the test-thread execution engine, so test code running under SpecFlow reaches these overrides.
 */
using System;
using BoDi;
using Events = TechTalk.SpecFlow.Events;
using TechTalk.SpecFlow;
using TechTalk.SpecFlow.Analytics;
using TechTalk.SpecFlow.Bindings;
using TechTalk.SpecFlow.Configuration;
using TechTalk.SpecFlow.CucumberMessages;
using TechTalk.SpecFlow.ErrorHandling;
using TechTalk.SpecFlow.Infrastructure;
using TechTalk.SpecFlow.Plugins;
using TechTalk.SpecFlow.Tracing;
using TechTalk.SpecFlow.UnitTestProvider;

namespace TechTalk.SpecRun.SpecFlowPlugin.Runtime
{
    internal class RunnerTestExecutionEngine : TestExecutionEngine
    {
        /// <summary>
        /// Created per engine instance. Its IsDryRun property is read on every overridden call
        /// rather than captured once, so each decision follows the connector at call time.
        /// </summary>
        private readonly SpecFlowRunnerConnector _connector;
        /// <summary>
        /// Every dependency is forwarded unchanged to the base engine. The two trailing optional
        /// parameters default to null and are passed on as they arrive.
        /// </summary>
        public RunnerTestExecutionEngine(IStepFormatter stepFormatter, ITestTracer testTracer, IErrorProvider errorProvider, IStepArgumentTypeConverter stepArgumentTypeConverter, SpecFlowConfiguration specFlowConfiguration, IBindingRegistry bindingRegistry, IUnitTestRuntimeProvider unitTestRuntimeProvider, IContextManager contextManager, IStepDefinitionMatchService stepDefinitionMatchService, IBindingInvoker bindingInvoker, IObsoleteStepHandler obsoleteStepHandler, ICucumberMessageSender cucumberMessageSender, ITestResultFactory testResultFactory, ITestPendingMessageFactory testPendingMessageFactory, ITestUndefinedMessageFactory testUndefinedMessageFactory, ITestRunResultCollector testRunResultCollector, IAnalyticsEventProvider analyticsEventProvider, IAnalyticsTransmitter analyticsTransmitter, ITestRunnerManager testRunnerManager, IRuntimePluginTestExecutionLifecycleEventEmitter runtimePluginTestExecutionLifecycleEventEmitter, Events.ITestThreadExecutionEventPublisher testThreadExecutionEventPublisher, ITestObjectResolver testObjectResolver = null, IObjectContainer testThreadContainer = null)
            : base(stepFormatter, testTracer, errorProvider, stepArgumentTypeConverter, specFlowConfiguration, bindingRegistry, unitTestRuntimeProvider, contextManager, stepDefinitionMatchService, bindingInvoker, obsoleteStepHandler, cucumberMessageSender, testResultFactory, testPendingMessageFactory, testUndefinedMessageFactory, testRunResultCollector, analyticsEventProvider, analyticsTransmitter, testRunnerManager, runtimePluginTestExecutionLifecycleEventEmitter, testThreadExecutionEventPublisher, testObjectResolver, testThreadContainer)
        {
            _connector = new SpecFlowRunnerConnector();
        }

        /// <summary>
        /// In a dry run the bound method is not invoked and duration is set to TimeSpan.Zero,
        /// because an out parameter must be assigned on every path. Otherwise the base engine runs
        /// the binding and supplies the duration.
        /// </summary>
        protected override void ExecuteStepMatch(BindingMatch match, object[] arguments, out TimeSpan duration)
        {
            if (_connector.IsDryRun)
            {
                duration = TimeSpan.Zero;
            }
            else
            {
                base.ExecuteStepMatch(match, arguments, out duration);
            }
        }

        /// <summary>
        /// Run start and OnTestRunEnd are gated by the same flag, so in a dry run neither reaches
        /// the base engine and the pair stays matched.
        /// </summary>
        public override void OnTestRunStart()
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnTestRunStart();
        }

        public override void OnTestRunEnd()
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnTestRunEnd();
        }

        /// <summary>
        /// The block, step, feature and scenario callbacks below follow the same pattern. Since
        /// each start and its end check one flag, the base engine never sees an unmatched start or
        /// end as long as the flag does not change between them.
        /// </summary>
        protected override void OnBlockStart(ScenarioBlock block)
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnBlockStart(block);
        }

        protected override void OnBlockEnd(ScenarioBlock block)
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnBlockEnd(block);
        }

        protected override void OnStepStart()
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnStepStart();
        }

        protected override void OnStepEnd()
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnStepEnd();
        }

        public override void OnAfterLastStep()
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnAfterLastStep();
        }

        public override void OnFeatureStart(FeatureInfo featureInfo)
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnFeatureStart(featureInfo);
        }

        public override void OnFeatureEnd()
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnFeatureEnd();
        }

        public override void OnScenarioSkipped()
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnScenarioSkipped();
        }

        public override void OnScenarioInitialize(ScenarioInfo scenarioInfo)
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnScenarioInitialize(scenarioInfo);
        }

        public override void OnScenarioStart()
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnScenarioStart();
        }

        public override void OnScenarioEnd()
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.OnScenarioEnd();
        }

        /// <summary>
        /// Suppresses scenario events for the given HookType. InvokeHook is gated separately, so
        /// direct hook invocations are skipped in a dry run as well.
        /// </summary>
        protected override void FireScenarioEvents(HookType bindingEvent)
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.FireScenarioEvents(bindingEvent);
        }

        public override void InvokeHook(IBindingInvoker invoker, IHookBinding hookBinding, HookType hookType)
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.InvokeHook(invoker, hookBinding, hookType);
        }

        /// <summary>
        /// The base Step is never called in a dry run, so the step keyword, text, multiline
        /// argument and table go no further than this method.
        /// </summary>
        public override void Step(StepDefinitionKeyword stepDefinitionKeyword, string keyword, string text, string multilineTextArg, Table tableArg)
        {
            if (_connector.IsDryRun)
            {
                return;
            }

            base.Step(stepDefinitionKeyword, keyword, text, multilineTextArg, tableArg);
        }
    }
}
