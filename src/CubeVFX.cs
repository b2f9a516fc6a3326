/*
 * Groups visual effects into indexed sets so one call plays a whole set; CubeVFX holds one set and
 * the manager keeps the inspector-filled array of sets.
 */
using UnityEngine;
using UnityEngine.VFX;

[System.Serializable]
public class CubeVFX
{
    public VisualEffect[] vfxArray;
}

public class CubeVFXManager : MonoBehaviour
{
    [SerializeField] private CubeVFX[] cubes;

    public void PlayCube(int cubeIndex)
    {
        // An out-of-range index does nothing and logs nothing.
        if (cubeIndex >= 0 && cubeIndex < cubes.Length)
        {
            foreach (var vfx in cubes[cubeIndex].vfxArray)
            {
                if (vfx != null)
                {
                    // Logs once for each non-null effect played, not once per call.
                    Debug.Log("PrintEvent: PlayCube" + cubeIndex + " called at: " + Time.time);
                    vfx.Play();
                }
            }
        }
    }
}
