// Stand-in for the BDD framework's plug-in interface, its configuration and its unit test provider.
using System;
using BoDi;
using TechTalk.SpecFlow.Configuration;
using TechTalk.SpecFlow.UnitTestProvider;

namespace TechTalk.SpecFlow.Plugins
{
    public interface IRuntimePlugin
    {
        void Initialize(RuntimePluginEvents runtimePluginEvents, RuntimePluginParameters runtimePluginParameters, UnitTestProviderConfiguration unitTestProviderConfiguration);
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class RuntimePluginAttribute : Attribute
    {
        public RuntimePluginAttribute(Type pluginType)
        {
            PluginType = pluginType;
        }

        public Type PluginType { get; }
    }

    public class RuntimePluginParameters
    {
    }

    public interface IRuntimePluginTestExecutionLifecycleEventEmitter
    {
    }

    public class RuntimePluginEvents
    {
        public event EventHandler<RegisterGlobalDependenciesEventArgs> RegisterGlobalDependencies;
        public event EventHandler<CustomizeGlobalDependenciesEventArgs> CustomizeGlobalDependencies;
        public event EventHandler<CustomizeTestThreadDependenciesEventArgs> CustomizeTestThreadDependencies;
        /// <summary>
        /// This stub never raises this event, whereas the framework raises it for each scenario's
        /// container.
        /// </summary>
        public event EventHandler<CustomizeScenarioDependenciesEventArgs> CustomizeScenarioDependencies;

        internal void RaiseRegisterGlobalDependencies(ObjectContainer objectContainer)
        {
            RegisterGlobalDependencies?.Invoke(this, new RegisterGlobalDependenciesEventArgs(objectContainer));
        }

        internal void RaiseCustomizeGlobalDependencies(ObjectContainer objectContainer, SpecFlowConfiguration specFlowConfiguration)
        {
            CustomizeGlobalDependencies?.Invoke(this, new CustomizeGlobalDependenciesEventArgs(objectContainer, specFlowConfiguration));
        }

        internal void RaiseCustomizeTestThreadDependencies(ObjectContainer objectContainer)
        {
            CustomizeTestThreadDependencies?.Invoke(this, new CustomizeTestThreadDependenciesEventArgs(objectContainer));
        }
    }

    public class ObjectContainerEventArgs : EventArgs
    {
        public ObjectContainerEventArgs(ObjectContainer objectContainer)
        {
            ObjectContainer = objectContainer;
        }

        public ObjectContainer ObjectContainer { get; }
    }

    public class RegisterGlobalDependenciesEventArgs : ObjectContainerEventArgs
    {
        public RegisterGlobalDependenciesEventArgs(ObjectContainer objectContainer)
            : base(objectContainer)
        {
        }
    }

    public class CustomizeGlobalDependenciesEventArgs : ObjectContainerEventArgs
    {
        public CustomizeGlobalDependenciesEventArgs(ObjectContainer objectContainer, SpecFlowConfiguration specFlowConfiguration)
            : base(objectContainer)
        {
            SpecFlowConfiguration = specFlowConfiguration;
        }

        public SpecFlowConfiguration SpecFlowConfiguration { get; }
    }

    public class CustomizeTestThreadDependenciesEventArgs : ObjectContainerEventArgs
    {
        public CustomizeTestThreadDependenciesEventArgs(ObjectContainer objectContainer)
            : base(objectContainer)
        {
        }
    }

    public class CustomizeScenarioDependenciesEventArgs : EventArgs
    {
    }
}

namespace TechTalk.SpecFlow.Configuration
{
    public class SpecFlowConfiguration
    {
        public bool TraceTimings { get; set; } = true;
    }
}

namespace TechTalk.SpecFlow.UnitTestProvider
{
    public interface IUnitTestRuntimeProvider
    {
        void TestPending(string message);
        void TestInconclusive(string message);
        void TestIgnore(string message);
    }

    public class UnitTestProviderConfiguration
    {
        public string UnitTestProvider { get; private set; }

        public void UseUnitTestProvider(string unitTestProviderName)
        {
            UnitTestProvider = unitTestProviderName;
        }
    }
}
