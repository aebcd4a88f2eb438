/*
 * Spawns one randomly chosen cliff prefab per call, parented to the given terrain piece. Awake
 * keeps the first instance as the static singleton and destroys the component on any later
 * duplicate.
 */
using UnityEngine;

public class PrecipiceManager : MonoBehaviour
{
    #region Свойства
    public static PrecipiceManager instance = null;
    #endregion

    #region Поля
    /// <summary>Префабы обрывов.</summary>
    [Tooltip("Префабы обрывов.")]
    public GameObject[] precipicePrefs;
    #endregion

    #region Методы

    private void Awake()
    {
        CreateSingleton();
    }

    private void CreateSingleton()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>Генерация обрыва.</summary>
    /// <param name="_position">Позиция.</param>
    /// <param name="_parent">Генерирующая локация.</param>
    /// <param name="mirrored">Отзеркаленность.</param>
    public void GeneratePrecipice(Vector3 _position, Transform _parent, bool mirrored = false)
    {
        GameObject go = GetRandomPrecipice();
        GameObject created = Instantiate(go, _parent);

        created.transform.position = _position;
        created.transform.rotation = Quaternion.identity;

        if (mirrored)
        {
            // Set after the identity rotation, this local 180 degree turn about Y is relative to
            // the parent and flips the cliff to face the other way.
            created.transform.localEulerAngles = new Vector3(0, 180, 0);
        }
    }

    /// <summary>Берет рандомный обрыв.</summary>
    private GameObject GetRandomPrecipice()
    {
        if (precipicePrefs.Length < 1)
        {
            // Only logs: with no prefabs, Random.Range(0, 0) returns 0 and the indexing below
            // throws.
            Debug.LogError("В массиве префабов обрывов нет префабов!");
        }
        int rand = Random.Range(0, precipicePrefs.Length);
        return precipicePrefs[rand];
    }
    #endregion
}
