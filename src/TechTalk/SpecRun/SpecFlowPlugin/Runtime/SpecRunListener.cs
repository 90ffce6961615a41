/*
 * Routes SpecFlow trace output to the SpecRun runner when it is initialized, and to SpecFlow's
 * default listener otherwise. Test output is first tagged with the arrange, act or assert phase
 * that matches the current scenario block, then written as a business message. Tool output is
 * written as a technical message. When it reports a finished, failed or unmatched step, the
 * step-binding details are logged before it.
 */
using System;
using BoDi;
using TechTalk.SpecFlow;
using TechTalk.SpecFlow.Infrastructure;
using TechTalk.SpecFlow.Tracing;

namespace TechTalk.SpecRun.SpecFlowPlugin.Runtime
{
    public class SpecRunListener : ITraceListener
    {
        private readonly IObjectContainer _objectContainer;
        /// <summary>
        /// Resolved lazily from the container on first use, so constructing the listener does not
        /// require ISpecRunner or the collector to be resolvable yet.
        /// </summary>
        private readonly Lazy<ISpecRunner> _specRunner;
        private readonly Lazy<IStepBindingInformationCollector> _stepBindingInformationCollector;
        private readonly ITraceListener _defaultListener = new DefaultListener();

        public SpecRunListener(IObjectContainer objectContainer)
        {
            _objectContainer = objectContainer;
            _specRunner = new Lazy<ISpecRunner>(() => _objectContainer.Resolve<ISpecRunner>());
            _stepBindingInformationCollector = new Lazy<IStepBindingInformationCollector>(() => _objectContainer.Resolve<IStepBindingInformationCollector>());
        }

        private bool IsUsedFromSpecRun
        {
            get { return SpecRunner.IsInitialized; }
        }

        private ISpecRunner SpecRunner
        {
            get { return _specRunner.Value; }
        }

        private IStepBindingInformationCollector StepBindingInformationCollector
        {
            get { return _stepBindingInformationCollector.Value; }
        }

        public void WriteTestOutput(string message)
        {
            if (!IsUsedFromSpecRun)
            {
                _defaultListener.WriteTestOutput(message);
                return;
            }

            // ScenarioContext can be null here, and a null block matches no case, so the message
            // is written without starting a phase step.
            var currentScenarioBlock = _objectContainer.Resolve<IContextManager>().ScenarioContext?.CurrentScenarioBlock;
            switch (currentScenarioBlock)
            {
                case ScenarioBlock.Given:
                    SpecRunner.StartArrangeStep();
                    break;
                case ScenarioBlock.When:
                    SpecRunner.StartActStep();
                    break;
                case ScenarioBlock.Then:
                    SpecRunner.StartAssertStep();
                    break;
            }
            SpecRunner.WriteBusinessMessage(message);
        }

        public void WriteToolOutput(string message)
        {
            if (!IsUsedFromSpecRun)
            {
                _defaultListener.WriteToolOutput(message);
                return;
            }

            // Prefix and substring checks on the message text pick out step completion, step
            // errors and unmatched steps. For these, binding details are collected and logged
            // before the message itself is written.
            if (message.StartsWith("done:") || message.StartsWith("error:") || message.Contains("No matching step definition found"))
            {
                var specFlowContext = _objectContainer.Resolve<IContextManager>();
                var traceEventStepBindingInformation = StepBindingInformationCollector.Collect(specFlowContext);
                if (traceEventStepBindingInformation != null)
                {
                    SpecRunner.LogStepBinding(traceEventStepBindingInformation);
                }
            }

            SpecRunner.WriteTechMessage(message);
        }
    }
}
