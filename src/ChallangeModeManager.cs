using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Polls the circuits of the scene's challenges each frame and knows which challenge the car is in.
/// </summary>
public class ChallangeModeManager : MonoBehaviour
{
    public Challange[] challanges = new Challange[0];

    // Circuits whose activation zone the car is in, in the order it entered them, with their challenges.
    private List<ChallangeCircuit> _circuitsInZone = new List<ChallangeCircuit>();
    private List<Challange> _challangesInZone = new List<Challange>();
    private Challange _challangeInActivationZone;

    private void Update()
    {
        GameLogic gameLogic = MySingleton<Manager>.Instance.gameLogic;
        Vector3 carPosition = (gameLogic != null && gameLogic.currentCar != null) ? gameLogic.currentCar.position : Vector3.zero;

        for (int i = 0; i < challanges.Length; i++)
        {
            for (int j = 0; j < challanges[i].circuits.Length; j++)
            {
                challanges[i].circuits[j].CheckIsInActivationZone(carPosition);
                challanges[i].circuits[j].CheckEnterAsyncOperation();
            }
        }

        this.UpdateCircuitsInZone();
    }

    /// <summary>
    /// The challenge whose circuit the car entered last. It is kept once the car is out of every
    /// zone, as when that circuit is played (its zone is hidden then), until another zone is entered.
    /// </summary>
    public Challange GetChallangeInActivationZone()
    {
        this.UpdateCircuitsInZone();

        return _challangeInActivationZone;
    }

    private void UpdateCircuitsInZone()
    {
        for (int i = 0; i < challanges.Length; i++)
        {
            for (int j = 0; j < challanges[i].circuits.Length; j++)
            {
                ChallangeCircuit circuit = challanges[i].circuits[j];
                bool inZone = circuit.gameObject.activeSelf && circuit.isInActivationZone;
                int index = _circuitsInZone.IndexOf(circuit);

                if (inZone && index == -1)
                {
                    _circuitsInZone.Add(circuit);
                    _challangesInZone.Add(challanges[i]);
                }
                else if (!inZone && index != -1)
                {
                    _circuitsInZone.RemoveAt(index);
                    _challangesInZone.RemoveAt(index);
                }
            }
        }

        if (_challangesInZone.Count > 0)
        {
            _challangeInActivationZone = _challangesInZone[_challangesInZone.Count - 1];
        }
    }
}
