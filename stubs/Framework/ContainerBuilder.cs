// Stand-in for the BDD framework's host: loads the plug-ins beside the test assembly and builds the global and test-thread containers.
using System;
using System.IO;
using System.Reflection;
using BoDi;
using TechTalk.SpecFlow.Bindings;
using TechTalk.SpecFlow.Configuration;
using TechTalk.SpecFlow.Plugins;
using TechTalk.SpecFlow.Tracing;
using TechTalk.SpecFlow.UnitTestProvider;

namespace TechTalk.SpecFlow.Infrastructure
{
    public class ContainerBuilder
    {
        private readonly RuntimePluginEvents _runtimePluginEvents = new RuntimePluginEvents();

        public ObjectContainer CreateGlobalContainer(Assembly testAssembly)
        {
            var unitTestProviderConfiguration = new UnitTestProviderConfiguration();
            foreach (var pluginPath in Directory.GetFiles(Path.GetDirectoryName(testAssembly.Location), "*.SpecFlowPlugin.dll"))
            {
                var pluginType = Assembly.LoadFrom(pluginPath).GetCustomAttribute<RuntimePluginAttribute>().PluginType;
                ((IRuntimePlugin)Activator.CreateInstance(pluginType)).Initialize(_runtimePluginEvents, new RuntimePluginParameters(), unitTestProviderConfiguration);
            }

            var container = new ObjectContainer();
            var specFlowConfiguration = new SpecFlowConfiguration();
            container.RegisterInstanceAs(specFlowConfiguration);
            container.RegisterInstanceAs<IBindingRegistry>(new BindingRegistry(testAssembly));
            _runtimePluginEvents.RaiseRegisterGlobalDependencies(container);
            _runtimePluginEvents.RaiseCustomizeGlobalDependencies(container, specFlowConfiguration);
            container.RegisterInstanceAs(container.Resolve<IUnitTestRuntimeProvider>(unitTestProviderConfiguration.UnitTestProvider));
            return container;
        }

        public ObjectContainer CreateTestThreadContainer(ObjectContainer globalContainer)
        {
            var container = new ObjectContainer(globalContainer);
            container.RegisterTypeAs<ContextManager, IContextManager>();
            container.RegisterTypeAs<DefaultListener, ITraceListener>();
            container.RegisterTypeAs<SpecFlowAttachmentHandler, ISpecFlowAttachmentHandler>();
            container.RegisterTypeAs<TestExecutionEngine, ITestExecutionEngine>();
            // The framework registers working implementations of these services, whereas this
            // registers one empty object for all of them.
            var emptyServices = new EmptyServices();
            foreach (var serviceType in typeof(EmptyServices).GetInterfaces())
            {
                container.RegisterInstanceAs(emptyServices, serviceType);
            }

            _runtimePluginEvents.RaiseCustomizeTestThreadDependencies(container);
            return container;
        }
    }
}
