/*
 * Lets a wizard walk a list of service bundles page by page, report the current one, and restart
 * the sequence with ResetServicePages.
 */
using System;
using Minonex.Lib.UI.Wizard;
using Minonex.WVH;

namespace Minonex.CP.common.widgets.plans
{
	public interface IServiceSelectionWizard
	{
        Type NextServicePage();
        void ResetServicePages();

	    Type ServiceConfigWizardPage { get; set; }
	    Type SummaryWizardPage { get; set; }
	    WizardMode Mode { get; }
	    ComponentBundle CurrentService { get; }
	    ComponentBundle[] Services { get; }
	}
}
