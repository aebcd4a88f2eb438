using UnityEngine;

/// <summary>
/// Gives static access to the level generators that MeshAsyncWorker dresses the terrain with.
/// </summary>
public class Link_Skeleton : MonoBehaviour
{
    [SerializeField] private PrecipiceManager m_precipiceManager;
    [SerializeField] private EnvironmentGenerator m_environmentGenerator;
    [SerializeField] private ChainsGenerator m_chainsGenerator;

    public static PrecipiceManager precipiceManager;
    public static EnvironmentGenerator environmentGenerator;
    public static ChainsGenerator chainsGenerator;

    private void Awake()
    {
        precipiceManager = m_precipiceManager;
        environmentGenerator = m_environmentGenerator;
        chainsGenerator = m_chainsGenerator;
    }
}
