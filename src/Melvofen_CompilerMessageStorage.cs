// Texts the data visualisation views hand to the element picker.
internal static class Melvofen_CompilerMessageStorage
{
    // SimulationViewFactory: the input is no simulation data of the three models.
    internal const string ForVisualisationModelReceiving = "The input is not Melvofen simulation data (CA, Network or Physics simulation data).";

    // CellularSimulationView: the label of a ground cell's record.
    internal const string ForMark = "Ground cell";
}
