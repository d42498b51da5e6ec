/// <summary>
/// Handler signature for events that pass along the affected ChallangeCircuit.
/// </summary>
public delegate void ChallangeCircuitEventCallback(ChallangeCircuit circuit);
