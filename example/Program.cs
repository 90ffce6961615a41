/*
 * Builds the framework's global and test-thread containers as a test run would, resolves the
 * execution engine and runs one feature of four scenarios through it, printing one outcome line
 * per scenario. The runner's static state is set first, then the containers are built, and then
 * RunScenario wraps each scenario in the engine's lifecycle calls. The engine calls the
 * BasketSteps methods whose patterns match each step's text.
 */
using System;
using System.IO;
using System.Linq;
using BoDi;
using TechTalk.SpecFlow;
using TechTalk.SpecFlow.Infrastructure;
using TechTalk.SpecFlow.Tracing;
using TechTalk.SpecRun;
using TechTalk.SpecRun.Common;

namespace Example
{
    /// <summary>
    /// Plays the runner and runs one feature through the engine that the loaded plug-in registers.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // --no-runner leaves no current runner for SpecFlowRunnerConnector to report.
            SpecRunner.Current = args.Contains("--no-runner") ? null : new ConsoleSpecRunner();
            SpecRunner.TestSourcePath = typeof(Program).Assembly.Location;
            SpecRunner.IsDryRun = args.Contains("--dry-run");

            var containerBuilder = new ContainerBuilder();
            var testThreadContainer = containerBuilder.CreateTestThreadContainer(containerBuilder.CreateGlobalContainer(typeof(Program).Assembly));
            var engine = testThreadContainer.Resolve<ITestExecutionEngine>();
            // This must come before any step, because TestExecutionEngine converts step arguments
            // with this feature's culture.
            engine.OnFeatureStart(new FeatureInfo("en-US", "Cucumber basket"));
            RunScenario(engine, "Adding cucumbers", () =>
            {
                engine.Step(StepDefinitionKeyword.Given, "Given ", "the basket has 2 cucumbers", null, null);
                engine.Step(StepDefinitionKeyword.When, "When ", "I add 3 cucumbers", null, null);
                engine.Step(StepDefinitionKeyword.Then, "Then ", "the basket has 5 cucumbers", null, null);
            });
            // Given 2, then Then 4: the Then step throws, TestExecutionEngine rethrows that error
            // from OnAfterLastStep, and the line reads Failed: Expected 4 cucumbers, but the
            // basket has 2.
            RunScenario(engine, "Miscounting cucumbers", () =>
            {
                engine.Step(StepDefinitionKeyword.Given, "Given ", "the basket has 2 cucumbers", null, null);
                engine.Step(StepDefinitionKeyword.Then, "Then ", "the basket has 4 cucumbers", null, null);
            });
            RunScenario(engine, "Eating cucumbers", () =>
            {
                engine.Step(StepDefinitionKeyword.Given, "Given ", "the basket has 2 cucumbers", null, null);
                engine.Step(StepDefinitionKeyword.When, "When ", "I eat a cucumber", null, null);
            });
            RunScenario(engine, "Selling cucumbers", engine.OnScenarioSkipped);
            engine.OnFeatureEnd();
        }

        /// <summary>
        /// The outcome stays Passed unless a call throws. A TestOutcomeException gives its own
        /// Outcome text, and any other exception gives Failed with its message.
        /// </summary>
        private static void RunScenario(ITestExecutionEngine engine, string title, Action steps)
        {
            var outcome = "Passed";
            try
            {
                engine.OnScenarioInitialize(new ScenarioInfo(title));
                engine.OnScenarioStart();
                steps();
                engine.OnAfterLastStep();
            }
            catch (TestOutcomeException exception)
            {
                outcome = exception.Outcome;
            }
            catch (Exception exception)
            {
                outcome = "Failed: " + exception.Message;
            }

            // This sits outside the try, so the scenario end runs after failures too.
            engine.OnScenarioEnd();
            Console.WriteLine("Scenario '" + title + "': " + outcome);
        }
    }

    /// <summary>
    /// The engine resolves this class from the test-thread container, which keeps one instance, so
    /// _cucumbers carries over between scenarios. Each scenario here starts with a Given step that
    /// resets it.
    /// </summary>
    public class BasketSteps
    {
        private readonly IObjectContainer _objectContainer;
        private readonly ITraceListener _traceListener;
        private int _cucumbers;

        public BasketSteps(IObjectContainer objectContainer, ITraceListener traceListener)
        {
            _objectContainer = objectContainer;
            _traceListener = traceListener;
        }

        /// <summary>
        /// Given and Then share this pattern, and the engine picks between them by step type.
        /// </summary>
        [Given(@"the basket has (\d+) cucumbers")]
        [Given(@"der Korb hat (\d+) Gurken", Culture = "de-DE")]
        public void GivenTheBasketHas(int cucumbers)
        {
            _cucumbers = cucumbers;
            _traceListener.WriteTestOutput("The basket holds " + _cucumbers + " cucumbers.");
            // The runner hands the test assembly's path on only when it runs the tests.
            if (_objectContainer.IsRegistered<ITestAssemblyFullPathProvider>())
            {
                _traceListener.WriteTestOutput("Test assembly: " + _objectContainer.Resolve<ITestAssemblyFullPathProvider>().GetTestAssemblyFullPath());
            }
        }

        [When(@"I add (\d+) cucumbers")]
        public void WhenIAdd(int cucumbers)
        {
            _cucumbers += cucumbers;
            _traceListener.WriteTestOutput("Added " + cucumbers + " cucumbers.");
        }

        [Then(@"the basket has (\d+) cucumbers")]
        public void ThenTheBasketHas(int cucumbers)
        {
            // The count is written and attached before the check, so a failing step still attaches
            // it.
            var countPath = Path.Combine(Path.GetTempPath(), "basket.txt");
            File.WriteAllText(countPath, _cucumbers.ToString());
            _objectContainer.Resolve<ISpecFlowAttachmentHandler>().AddAttachment(countPath);
            if (_cucumbers != cucumbers)
            {
                throw new InvalidOperationException("Expected " + cucumbers + " cucumbers, but the basket has " + _cucumbers + ".");
            }

            _traceListener.WriteTestOutput("The basket has " + cucumbers + " cucumbers, as expected.");
        }
    }
}
