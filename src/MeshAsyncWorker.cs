/*
 * Decorates a freshly built terrain piece over several frames. CreateThings stores the piece's
 * vertex list and object on the singleton and starts a coroutine that places cliffs at both ends,
 * then obstacles, then scenery, a bridge and chains, yielding between stages. The coroutine reads
 * the stored properties after each yield, so a later CreateThings call changes what an unfinished
 * run uses. Restart.OnRestart stops every running coroutine.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MeshAsyncWorker : MonoBehaviour
{
    #region Проперти и поля
    public static MeshAsyncWorker instance = null;

    public List<Vector3> PlaneVerticies { get; set; }

    public GameObject MeshObject { get; set; }

    private bool isCoroutine;
    #endregion

    #region Отслеживание событий
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // The newest component wins: the earlier one is destroyed and this one takes its
            // place.
            Destroy(instance);
            instance = this;
        }

        Restart.OnRestart += Reset;
    }

    private void OnDestroy()
    {
        Restart.OnRestart -= Reset;
    }
    #endregion

    #region Методы создания модульных поделий
    public static void CreateThings(List<Vector3> vertices, GameObject go)
    {
        instance.PlaneVerticies = vertices;
        instance.MeshObject = go;

        instance.StartCoroutine(instance.CreateThingsAsync());
    }

    private IEnumerator CreateThingsAsync()
    {
        isCoroutine = true;

        #region Обрывы
        Link_Skeleton.precipiceManager.GeneratePrecipice(PlaneVerticies[PlaneVerticies.Count - 1], MeshObject.transform, false);
        // Index 1 and the last vertex are used as the piece's low-x and high-x ends throughout
        // this class; only the cliff at index 1 is mirrored.
        Link_Skeleton.precipiceManager.GeneratePrecipice(PlaneVerticies[1], MeshObject.transform, true);
        #endregion

        yield return null;

        #region Обтикалы
        CreateLets();
        #endregion

        yield return null;

        #region Природа
        if (MeshRuleController.currentRule.landscape == Landscape.Mountain)
        {
            // Integer Random.Range excludes the upper bound, so rand is 0 or 1 and each branch is
            // taken half the time.
            int rand = Random.Range(0, 2);

            if (rand == 0)
            {
                Link_Skeleton.environmentGenerator.CreateTreeLocation(PlaneVerticies[1].x, PlaneVerticies[PlaneVerticies.Count - 1].x,
                    PlaneVerticies[1].y);
            }
            else
            {
                Link_Skeleton.environmentGenerator.CreateRibsLocation(PlaneVerticies[1].x, PlaneVerticies[PlaneVerticies.Count - 1].x,
                    PlaneVerticies[PlaneVerticies.Count / 2].y);
            }
        }

        #endregion

        #region Мост
        if (MeshRuleController._meshDistance != MeshRuleController.MeshDistance.Null)
            Link_Skeleton.environmentGenerator.CreateBridge(MeshRuleController._meshDistance, PlaneVerticies[1]);
        #endregion

        #region Черепа на цепях
        Link_Skeleton.chainsGenerator.CreateChain(PlaneVerticies);
        #endregion

        isCoroutine = false;
    }

    private void CreateLets()
    {
        float minX = PlaneVerticies[1].x + LetGenerator.settings.sideIndent;
        float maxX = PlaneVerticies[PlaneVerticies.Count - 1].x - LetGenerator.settings.sideIndent;

        Vector3 pos = PlaneVerticies[1];
        pos.x = minX;
        pos.z = 0;

        // Integer Random.Range adds an extra 0 to 4 units. Example: ends at x 0 and 50 with
        // sideIndent 5 give minX 5 and maxX 45; a start of 7 and steps of 10 place obstacles at 7,
        // 17, 27 and 37, and 47 ends the loop.
        pos.x += Random.Range(0, 5);

        LetGenDifficlutyControl.LetTypesOfDifficulty curLetDiff = LetGenDifficlutyControl.instance.curDifficult;

        while (true)
        {
            if (pos.x > maxX) break;

            LetGenerator.CreateLet(pos, MeshRuleController.currentRule.landscape);

            pos.x += Random.Range(curLetDiff.minLetDistance, curLetDiff.maxLetDistance);
        }
    }

    private void Reset()
    {
        StopAllCoroutines();
    }
    #endregion
}
