// Stands in for the Unity standard-asset script CombineChildren, written for this headless build; nothing is drawn, so nothing is combined.
using UnityEngine;

public class CombineChildren : MonoBehaviour {
}
