/*
 * Decorates a terrain span from startX to endX at height y0. By chance it places a pooled front
 * and back tree group at the span's midpoint and asks RibsGenerator for ribs, and it passes bridge
 * requests straight to Bridge.
 */
using UnityEngine;

public class EnvironmentGenerator : MonoBehaviour
{
    [SerializeField] private TreeGenerator[] treeGenerators;
    [SerializeField] private RibsGenerator ribsGenerator;
    [SerializeField] private Bridge bridge;

    [Space(6)] [SerializeField] private Transform firstPlanParent;
    [SerializeField] private Transform thirdPlanParent;
    
    [HideInInspector]public bool blockCreateTrees;
    [HideInInspector]public bool blockGenerateRibs;

    [Range(0, 100)] [SerializeField] private int chanceToCreateTreeLocation = 50;
    [Range(0, 100)] [SerializeField] private int chanceToCreateRibsLocation = 50;

    public void CreateTreeLocation(float startX, float endX, float y0)
    {
        // The chance is rolled before the block is checked, and blockCreateTrees is cleared after
        // every call, so setting it skips exactly one call.
        if (DoCreate(chanceToCreateTreeLocation) && !blockCreateTrees)
        {
            float posX = (startX + endX) / 2;

            GameObject firstPlane = TreeGroupPool.instance.GetFirstPlan();
            firstPlane.transform.SetParent(firstPlanParent);

            // Only x and y are set, so each pooled group keeps its own z.
            Vector3 temp = firstPlane.transform.position;
            temp.x = posX;
            temp.y = y0;
            firstPlane.transform.position = temp;

            firstPlane.SetActive(true);

  
            GameObject thirdPlane = TreeGroupPool.instance.GetThirdPlan();
            thirdPlane.transform.SetParent(thirdPlanParent);

            temp = thirdPlane.transform.position;
            temp.x = posX;
            temp.y = y0;
            thirdPlane.transform.position = temp;

            thirdPlane.SetActive(true);
        }

        blockCreateTrees = false;
    }

    public void CreateRibsLocation(float startX, float endX, float y0)
    {
        // Unlike the tree block, blockGenerateRibs is not cleared here and stays set until other
        // code resets it.
        if (DoCreate(chanceToCreateRibsLocation) && !blockGenerateRibs)
        {
            ribsGenerator.CreateRibs(startX, endX, y0);
        }
    }

    public void CreateBridge(MeshRuleController.MeshDistance distType, Vector3 position)
    {
        bridge.CreateBridge(distType, position);
    }

    public bool DoCreate(float chance)
    {
        // Rolls 0 to 100 inclusive and passes when the roll is strictly below chance, e.g. a
        // chance of 50 passes 50 of 101 rolls.
        if (Random.Range(0, 101) < chance)
        {
            return true;
        }
        return false;
    }
}
