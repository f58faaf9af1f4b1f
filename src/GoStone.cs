using UnityEngine;

/// <summary>
/// A stone on the board. MadeEffect is its highlight, shown when the stone is part of the winning run.
/// </summary>
public class GoStone : MonoBehaviour
{
    public GameObject MadeEffect;
}
