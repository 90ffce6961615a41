/*
 * Drives SpecFlow's test execution engine with the SpecRun plugin loaded and checks what reaches
 * the runner. Start sets SpecRunner's static runner, source path and dry-run flag before it builds
 * fresh global and test-thread containers. It then begins a feature and a scenario, so steps can
 * run right after it returns. RecordingSpecRunner keeps each runner call as a short string, in
 * order, and keeps each binding record. RunnerTestSteps supplies the step definitions the engine
 * binds; they write through the resolved trace listener or attachment handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BoDi;
using TechTalk.SpecFlow;
using TechTalk.SpecFlow.Infrastructure;
using TechTalk.SpecFlow.Tracing;
using TechTalk.SpecFlow.UnitTestProvider;
using TechTalk.SpecRun;
using TechTalk.SpecRun.Common;
using TechTalk.SpecRun.SpecFlowPlugin.Runtime;
using Xunit;
using static TechTalk.SpecFlow.StepDefinitionKeyword;

namespace Tests
{
    // These tests set SpecRunner's static values, so they share this class's xunit collection.
    public class RunnerTests
    {
        [Fact]
        public void Output_reaches_the_runner_under_its_block_after_each_steps_binding_details()
        {
            var runner = new RecordingSpecRunner();
            var (container, engine) = Start(runner);
            var table = new Table("a", "b");
            table.AddRow("1", "2");

            // The table given to this step is what later appears in the binding record's
            // StepInstance.Table, rendered as pipe-separated rows.
            engine.Step(Given, "Given ", "I write arranged", null, table);
            engine.Step(When, "When ", "I write acted", null, null);
            engine.Step(Then, "Then ", "I write asserted", null, null);
            engine.Step(And, "And ", "I attach report.txt", null, null);

            // Given, When and Then each open the arrange, act and assert blocks. The And step
            // opens no block, so its output stays under assert. Within a step, its own output
            // comes first, then its binding record, then the "done" tech message. Listener output
            // arrives as business messages, while attachment notices and done messages arrive as
            // tech messages.
            Assert.Equal(new[] { "arrange", "business: arranged", "binding", "tech: done: Write(arranged)", "act", "business: acted", "binding", "tech: done: Write(acted)", "assert", "business: asserted", "binding", "tech: done: Write(asserted)", "tech: Attachment 'report.txt' added", "binding", "tech: done: Attach(report.txt)" }, runner.Calls);
            var binding = runner.Bindings[0];
            Assert.Equal(("Write", "I write (.*)", "Given ", "I write arranged", "en-US", "|a|b|" + Environment.NewLine + "|1|2|" + Environment.NewLine), (binding.MethodName, binding.Regex, binding.StepInstance.Keyword, binding.StepText, binding.Culture, binding.StepInstance.Table));
            // Write carries three step attributes. The two without a Culture report the feature's
            // en-US, and the Then attribute keeps its own de-DE.
            Assert.Equal(new[] { "en-US", "en-US", "de-DE" }, binding.Attributes.Select(attribute => attribute.Culture));
            // The path comes from the "tests.dll" set in Start, made absolute against the current
            // directory.
            Assert.Equal(Path.GetFullPath("tests.dll"), container.Resolve<ITestAssemblyFullPathProvider>().GetTestAssemblyFullPath());
        }

        [Fact]
        public void Undefined_step_ends_pending_skipped_scenario_ends_ignored_and_inconclusive_reaches_the_runner()
        {
            var runner = new RecordingSpecRunner();
            var (container, engine) = Start(runner);

            engine.Step(Given, "Given ", "an undefined step", null, null);

            var binding = Assert.Single(runner.Bindings);
            // No definition matches, so the record still carries the step text but has a null
            // method name and regex.
            Assert.Equal((null, null, "an undefined step"), (binding.MethodName, binding.Regex, binding.StepText));
            // Because the scenario had an undefined step, ending it throws the Pending outcome.
            Assert.Equal("Pending", Assert.Throws<TestOutcomeException>(engine.OnAfterLastStep).Outcome);
            engine.OnScenarioInitialize(new ScenarioInfo("Skipped"));
            // Skipping a newly initialized scenario ends in the Ignored outcome.
            Assert.Equal("Ignored", Assert.Throws<TestOutcomeException>(engine.OnScenarioSkipped).Outcome);
            // The provider's inconclusive call surfaces as the same exception type that the
            // runner's outcome methods throw.
            Assert.Equal("Inconclusive", Assert.Throws<TestOutcomeException>(() => container.Resolve<IUnitTestRuntimeProvider>().TestInconclusive("unsure")).Outcome);
        }

        [Fact]
        public void Without_an_initialized_runner_output_goes_to_the_default_listener()
        {
            var runner = new RecordingSpecRunner { IsInitialized = false };
            var (_, engine) = Start(runner);
            var standardOutput = Console.Out;
            var output = new StringWriter();
            // Console output is captured here because, without an initialized runner, the default
            // listener writes to the console.
            Console.SetOut(output);

            engine.Step(Given, "Given ", "I write arranged", null, null);

            Console.SetOut(standardOutput);
            Assert.Empty(runner.Calls);
            // The step output is written as it is, and the done message is prefixed with "-> ".
            Assert.Equal("arranged" + Environment.NewLine + "-> done: Write(arranged)" + Environment.NewLine, output.ToString());
            var (container, engineWithoutRunner) = Start(null);
            Assert.IsType<DefaultListener>(container.Resolve<ITraceListener>());
            // With no runner at all, the engine resolved from the container is a type from
            // SpecFlow's own assembly.
            Assert.Equal(typeof(SpecFlowRuntimePlugin).Assembly, engineWithoutRunner.GetType().Assembly);
        }

        [Fact]
        public void Dry_run_runs_no_step_and_raises_no_outcome()
        {
            var runner = new RecordingSpecRunner();
            var (_, engine) = Start(runner, true);

            engine.Step(Given, "Given ", "I write arranged", null, null);
            engine.Step(When, "When ", "an undefined step", null, null);
            engine.OnAfterLastStep();
            engine.OnScenarioSkipped();

            // Under a dry run, nothing reaches the runner: no block starts, binding records or
            // messages. Ending the scenario after an undefined step and skipping it both return
            // without throwing.
            Assert.Empty(runner.Calls);
        }

        /// <summary>
        /// The statics are process-wide, so each call overwrites whatever the previous test set,
        /// and they are set before anything is resolved. Each call builds a new global container,
        /// so no registrations carry over between tests.
        /// </summary>
        private static (ObjectContainer, ITestExecutionEngine) Start(ISpecRunner runner, bool isDryRun = false)
        {
            SpecRunner.Current = runner;
            SpecRunner.TestSourcePath = "tests.dll";
            SpecRunner.IsDryRun = isDryRun;
            var containerBuilder = new ContainerBuilder();
            var container = containerBuilder.CreateTestThreadContainer(containerBuilder.CreateGlobalContainer(typeof(RunnerTests).Assembly));
            var engine = container.Resolve<ITestExecutionEngine>();
            // The feature's en-US culture is the culture reported in binding records unless an
            // attribute names its own.
            engine.OnFeatureStart(new FeatureInfo("en-US", "Runner"));
            engine.OnScenarioInitialize(new ScenarioInfo("Steps"));
            return (container, engine);
        }
    }

    /// <summary>
    /// IsInitialized is settable, so a test can make the runner report itself as not ready.
    /// </summary>
    public class RecordingSpecRunner : ISpecRunner
    {
        public bool IsInitialized { get; set; } = true;
        public List<string> Calls { get; } = new List<string>();
        public List<TraceEventStepBindingInformation> Bindings { get; } = new List<TraceEventStepBindingInformation>();

        public void StartArrangeStep() => Calls.Add("arrange");
        public void StartActStep() => Calls.Add("act");
        public void StartAssertStep() => Calls.Add("assert");
        public void WriteBusinessMessage(string message) => Calls.Add("business: " + message);
        public void WriteTechMessage(string message) => Calls.Add("tech: " + message);

        public void LogStepBinding(TraceEventStepBindingInformation stepBindingInformation)
        {
            Calls.Add("binding");
            Bindings.Add(stepBindingInformation);
        }
    }

    /// <summary>
    /// Built by the test-thread container, which injects the listener and attachment handler
    /// resolved there.
    /// </summary>
    public class RunnerTestSteps
    {
        private readonly ITraceListener _traceListener;
        private readonly ISpecFlowAttachmentHandler _attachmentHandler;

        public RunnerTestSteps(ITraceListener traceListener, ISpecFlowAttachmentHandler attachmentHandler)
        {
            _traceListener = traceListener;
            _attachmentHandler = attachmentHandler;
        }

        [Given("I write (.*)")]
        [When("I write (.*)")]
        [Then("I write (.*)", Culture = "de-DE")]
        public void Write(string message) => _traceListener.WriteTestOutput(message);

        /// <summary>
        /// Bound only to Then, yet it matches the And step that follows a Then step.
        /// </summary>
        [Then("I attach (.*)")]
        public void Attach(string path) => _attachmentHandler.AddAttachment(path);
    }
}
