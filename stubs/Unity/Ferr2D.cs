// Stand-in for the Ferr2D terrain asset: the menu's ground.
public class Ferr2DT_PathTerrain : UnityEngine.MonoBehaviour {}
