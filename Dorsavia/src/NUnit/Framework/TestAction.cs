using System;
using System.Security.Principal;
using NUnit.Framework.Constraints;

namespace NUnit.Framework
{
    #region ActionTargets Enum

    /// <summary>
    /// The different targets a test action attribute can be applied to
    /// </summary>
    [Flags]
    public enum ActionTargets
    {
        /// <summary>
        /// Default target, which is determined by where the action attribute is attached
        /// </summary>
        Default = 0,

        /// <summary>
        /// Target a individual test case
        /// </summary>
        Test = 1,

        /// <summary>
        /// Target a suite of test cases
        /// </summary>
        Suite = 2
    }

    #endregion

    /// <summary>
    /// Delegate used by tests that execute code and
    /// capture any thrown exception.
    /// </summary>
    public delegate void TestDelegate();

    /// <summary>
    /// ITestAction may be implemented by test fixtures in order to
    /// add actions to be performed before and after a test method,
    /// test fixture or test assembly is run.
    /// </summary>
    public interface ITestAction
    {
        /// <summary>
        /// This method is called before a test is executed.
        /// </summary>
        /// <param name="testDetails">Provides details about the test that is going to be run.</param>
        void BeforeTest(TestDetails testDetails);

        /// <summary>
        /// This method is called after a test is executed.
        /// </summary>
        /// <param name="testDetails">Provides details about the test that has just been run.</param>
        void AfterTest(TestDetails testDetails);

        /// <summary>
        /// Gets the targets for this test action.
        /// </summary>
        ActionTargets Targets { get; }
    }
}
