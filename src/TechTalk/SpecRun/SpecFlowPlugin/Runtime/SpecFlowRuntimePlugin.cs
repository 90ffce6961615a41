/*
 * Plugs SpecRun into SpecFlow as its unit test provider and wires runner-specific services into
 * SpecFlow's dependency containers. Initialize selects the SpecRun provider, keeps the provider
 * configuration and subscribes handlers that SpecFlow raises later. Global registration adds
 * SpecRunRuntimeProvider under the SpecRun names, and global customization turns off timing traces
 * for SpecRun-based providers. Test-thread customization adds the listener, collector and runner
 * services when a runner is present, and installs the dry-run-aware execution engine in every
 * case.
 */
using System;
using BoDi;
using TechTalk.SpecFlow.Plugins;
using TechTalk.SpecFlow.UnitTestProvider;
using TechTalk.SpecRun.Common;

[assembly: RuntimePlugin(typeof(TechTalk.SpecRun.SpecFlowPlugin.Runtime.SpecFlowRuntimePlugin))]

namespace TechTalk.SpecRun.SpecFlowPlugin.Runtime
{
    public class SpecFlowRuntimePlugin : IRuntimePlugin
    {
        public const string SpecRunUnitTestProviderName = "SpecRun";
        /// <summary>
        /// Set in Initialize and read by CustomizeGlobalDependencies, so that handler relies on
        /// Initialize having run first.
        /// </summary>
        private UnitTestProviderConfiguration _unitTestProviderConfiguration;

        public void Initialize(RuntimePluginEvents runtimePluginEvents, RuntimePluginParameters runtimePluginParameters, UnitTestProviderConfiguration unitTestProviderConfiguration)
        {
            unitTestProviderConfiguration.UseUnitTestProvider(SpecRunUnitTestProviderName);
            _unitTestProviderConfiguration = unitTestProviderConfiguration;

            // init runner connector
            new SpecFlowRunnerConnector();

            runtimePluginEvents.RegisterGlobalDependencies += RegisterGlobalDependencies;
            runtimePluginEvents.CustomizeGlobalDependencies += CustomizeGlobalDependencies;
            runtimePluginEvents.CustomizeTestThreadDependencies += CustomizeTestThreadDependencies;
            runtimePluginEvents.CustomizeScenarioDependencies += CustomizeScenarioDependencies;
        }

        private void RegisterGlobalDependencies(object sender, RegisterGlobalDependenciesEventArgs eventArgs)
        {
            ObjectContainer container = eventArgs.ObjectContainer;
            container.RegisterTypeAs<SpecRunRuntimeProvider, IUnitTestRuntimeProvider>(SpecRunUnitTestProviderName);
            // Each additional provider gets its own key joined with a plus sign: a listed name X
            // yields SpecRun+X. Every such key resolves to the same runtime provider type.
            foreach (string supportedProviderName in SupportedAdditionalUnitTestProviders.List)
            {
                container.RegisterTypeAs<SpecRunRuntimeProvider, IUnitTestRuntimeProvider>(SpecRunUnitTestProviderName + "+" + supportedProviderName);
            }
        }

        private void CustomizeGlobalDependencies(object sender, CustomizeGlobalDependenciesEventArgs args)
        {
            // The prefix test ignores case, so a configured name such as specrun+X also matches
            // and timing traces are disabled.
            if (_unitTestProviderConfiguration.UnitTestProvider.StartsWith(SpecRunUnitTestProviderName, StringComparison.InvariantCultureIgnoreCase))
            {
                args.SpecFlowConfiguration.TraceTimings = false;
            }
        }

        private void CustomizeTestThreadDependencies(object sender, CustomizeTestThreadDependenciesEventArgs eventArgs)
        {
            var runnerConnector = new SpecFlowRunnerConnector();
            var specRunner = runnerConnector.SpecRunner;
            // Without a runner, the listener, collector, runner instance, assembly path provider
            // and attachment handler are not registered, but the execution engine below still is.
            if (specRunner != null)
            {
                eventArgs.ObjectContainer.RegisterTypeAs<SpecRunListener, TechTalk.SpecFlow.Tracing.ITraceListener>();
                eventArgs.ObjectContainer.RegisterTypeAs<StepBindingInformationCollector, IStepBindingInformationCollector>();
                eventArgs.ObjectContainer.RegisterInstanceAs(specRunner, typeof(ISpecRunner));
                eventArgs.ObjectContainer.RegisterInstanceAs<ITestAssemblyFullPathProvider>(new TestAssemblyFullPathProvider(runnerConnector.TestSourcePath));
                eventArgs.ObjectContainer.RegisterTypeAs<TechTalk.SpecFlow.Infrastructure.SpecFlowAttachmentHandler, TechTalk.SpecFlow.Infrastructure.ISpecFlowAttachmentHandler>();
            }
            eventArgs.ObjectContainer.RegisterTypeAs<RunnerTestExecutionEngine, TechTalk.SpecFlow.Infrastructure.ITestExecutionEngine>();
        }

        private void CustomizeScenarioDependencies(object sender, CustomizeScenarioDependenciesEventArgs eventArgs)
        {
        }
    }
}
