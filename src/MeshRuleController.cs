/*
 * Holds terrain generation parameters as statics. Awake copies the inspector gap lengths into
 * static fields, and RandomizeNextMesh picks a random rule and a length within its range.
 * GetRandomDistance draws a gap kind from the current difficulty's list and keeps it in
 * _meshDistance for later readers such as MeshAsyncWorker's bridge check.
 */
using UnityEngine;

public class MeshRuleController : MonoBehaviour
{
    #region Ссылки
    [System.Serializable]
    public class MeshRule
    {
        public Landscape landscape;
        [Space(6)]
        public float minTerrainHeight;
        public float maxTerrainHeight;
        public float minTerrainLength;
        public float maxTerrainLength;

        [HideInInspector] public float length;
    }

    public enum MeshDistance { Null, Jump, Small, Medium, Large }
    #endregion

    #region Поля
    public float m_nullDistance, m_smallDistance, m_mediumDistance, m_largeDistance;
    public float m_jumpDistance = 12;

    [Space(10)]
    public MeshRule[] rules;

    public static float nullDistance, jumpDistance, smallDistance, mediumDistance, largeDistance;

    public static MeshRule currentRule;

    public static float terrainLenth;
    public static MeshDistance _meshDistance;

    public static float distance
    {
        get
        {
            // Maps the last drawn gap kind to its length; the final 0 is only reached for a value
            // outside the enum.
            switch (_meshDistance)
            {
                case MeshDistance.Null: return nullDistance;
                case MeshDistance.Jump: return jumpDistance;
                case MeshDistance.Small: return smallDistance;
                case MeshDistance.Medium: return mediumDistance;
                case MeshDistance.Large: return largeDistance;
            }

            return 0;
        }
    }
    #endregion

    #region Подготовка
    private void Awake()
    {
        nullDistance = m_nullDistance;
        smallDistance = m_smallDistance;
        mediumDistance = m_mediumDistance;
        largeDistance = m_largeDistance;
        jumpDistance = m_jumpDistance;

        _meshDistance = MeshDistance.Null;
    }
    #endregion

    #region Методы
    public void RandomizeNextMesh()
    {
        // Integer Random.Range excludes rules.Length, so every rule can be picked; an empty array
        // makes the indexing throw.
        int rand = Random.Range(0, rules.Length);

        currentRule = rules[rand];

        // The float overload includes both bounds, so equal min and max give a fixed length.
        terrainLenth = Random.Range(currentRule.minTerrainLength, currentRule.maxTerrainLength);
    }

    public static float GetRandomDistance()
    {
        LetGenDifficlutyControl.LetTypesOfDifficulty curLetDiff = LetGenDifficlutyControl.instance.curDifficult;
        MeshDistance[] meshDist = curLetDiff.meshDistances;

        int rand = Random.Range(0, meshDist.Length);
        _meshDistance = meshDist[rand];

        return distance;
    }
    #endregion
}
