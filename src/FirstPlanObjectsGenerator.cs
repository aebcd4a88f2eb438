using UnityEngine;
using System.Collections.Generic;

public class FirstPlanObjectsGenerator : MonoBehaviour
{
    /// <summary>Размер спавнера.</summary>
    public float width = 10, height = 10;

    /// <summary>Шанс спавна объекта первого плана.</summary>
    [Range(0, 100)] public float chanceToCreate;
    /// <summary>Объект объекта первого плана.</summary>
    public GameObject firstPlanPref;

    /// <summary>Пул объектов первого плана.</summary>
    private List<GameObject> pool = new List<GameObject>();

    /// <summary>Главная камера.</summary>
    private Camera cam;

    private void Awake()
    {
        cam = Camera.main;
    }

    /// <summary>Создает объект первого плана.</summary>
    public void CreateFirstPlanObj(Vector3 position)
    {
        #region Рандом на создание объекта.
        // rand is 0..100 inclusive and spawns when rand <= chanceToCreate, so a chance of 30
        // spawns on 31 of 101 values.
        int rand = Random.Range(0, 101);
        if (rand > chanceToCreate) { return; }
        #endregion

        position.y -= height;

        var go = Instantiate(firstPlanPref, transform);
        go.transform.position = position;

        pool.Add(go);
    }

    /// <summary>Удаляет объекты первого плана, ушедшие за левый край экрана.</summary>
    private void Update()
    {
        // The break is required because the list was just modified inside foreach. At most one
        // object is removed per frame.
        foreach (var item in pool)
        {
            if (cam.ViewportToWorldPoint(Vector3.zero).x > item.transform.position.x + width)
            {
                pool.Remove(item);
                Destroy(item);
                break;
            }
        }
    }
}
