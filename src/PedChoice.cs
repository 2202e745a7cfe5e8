/*
 * Defines two fixed choices, each pairing a RouteClient.ServiceMode with a display label and two
 * flags exposed through read-only properties; Primary uses Local mode and is enabled but not
 * default, while Secondary uses Remote mode and is default but not enabled.
 */
using System.Diagnostics;
using BellaNex.Archive.v1._1._0.Utilities;

internal sealed class PedChoice
{
	/// <summary>
	/// The gui argument becomes IsEnabled and term becomes IsDefault.
	/// </summary>
	internal PedChoice(RouteClient.ServiceMode id, string label, bool gui, bool term)
	{
		this.mode = id;
		this.label = label;
		this.isEnabled = gui;
		this.isDefault = term;
	}

	internal static readonly PedChoice Primary = new PedChoice(RouteClient.ServiceMode.Local, "Create Critique (Grasshopper)", true, false);

	internal static readonly PedChoice Secondary = new PedChoice(RouteClient.ServiceMode.Remote, "Batch Analyze (Entire Research Folder)", false, true);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly RouteClient.ServiceMode mode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly string label;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly bool isEnabled;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly bool isDefault;

	internal RouteClient.ServiceMode Identifier
	{
		get { return this.mode; }
	}

	internal string Label
	{
		get { return this.label; }
	}

	internal bool IsEnabled
	{
		get { return this.isEnabled; }
	}

	internal bool IsDefault
	{
		get { return this.isDefault; }
	}
}
