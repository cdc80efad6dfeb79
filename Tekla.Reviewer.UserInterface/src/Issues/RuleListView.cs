/*
 * Provides a TreeView subclass that takes its default style by its own type and sets a fixed UI
 * Automation id in its constructor. Every instance therefore exposes the same id to automation
 * clients, and the class adds no other behaviour.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.UserInterface.Entities;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Entities.Entity;


namespace Tekla.Reviewer.UserInterface.Issues
{
    [Export(typeof(RuleListView))]
    class RuleListView : TreeView
    {
        static RuleListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RuleListView), new FrameworkPropertyMetadata(typeof(RuleListView)));
        }

        private const string ConflictCheckingAutomationId = "ConflictCheckingTree";

        public RuleListView()
        {
            AutomationProperties.SetAutomationId(this, ConflictCheckingAutomationId);
        }
    }
}
