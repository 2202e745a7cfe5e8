using System.Collections.Generic;

// The read-only view of a simulation's elements that the element picker (SelectMelvofenElement) selects from;
// SimulationViewFactory makes one per simulation data object.
internal interface ElementSet
{
    // The simulation data the view reads: a new object means a new network (the picker then clears its selection).
    object Data { get; }

    // The view's elements, each with the point it is picked at and its label.
    IEnumerable<AgentRecord> GetAgents();
}
