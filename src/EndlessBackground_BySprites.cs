/*
 * Tiles poolCount background pieces along x, width apart minus an overlap of offsetX, and recycles
 * them as the camera moves right. When camera x plus width plus distanceToSwitch passes the
 * rightmost piece, the leftmost piece gets a new random skin and moves just past the rightmost
 * one. The pool list stays ordered left to right, so index 0 is the leftmost piece and rightIndex
 * the rightmost.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessBackground_BySprites : MonoBehaviour
{
	public GameObject piecePref;

	public int poolCount = 5;
	[Space(6)]
	[Tooltip("Наложение спрайтов бэкграунда друг на друга.")]
	public float offsetX = 5f;
	[Tooltip("Ширина части бэкграунда.")]
	public float width = 20f;
	[Space(6)]
	[Tooltip("Перенос левой части задника направо, срабатывает, когда позиция камеры + ширина части + это значение больше чем правая часть.")]
	public float distanceToSwitch;


	private Vector3 originalPosition;

	private Vector3 position;

	private GameObject piece;
	private List<GameObject> pool = new List<GameObject>();

	private List<Vector3> originalPoses = new List<Vector3>();

	private Transform cam;
	private Transform rightTransform;

	private int rightIndex;

	private void Start()
	{
		Initialize();
		GeneratePool();

		Restart.OnRestart += Reset;
	}

	private void OnDestroy()
	{
		Restart.OnRestart -= Reset;
	}

	private void Update()
	{
		// Checked once per frame, so at most one piece moves per frame.
		if (cam.position.x + width + distanceToSwitch > rightTransform.position.x)
			SwitchLastPart();
	}




	private void Initialize()
	{
		cam = Camera.main.transform;
		originalPosition = transform.position;
		rightIndex = poolCount - 1;
	}

	public void GeneratePool()
	{
		for (int i = 0; i < poolCount; i++)
		{
			// Create Backs by count
			piece = Instantiate(piecePref, transform);
			position = originalPosition;
			// With width 20, offsetX 5 and origin x 0, pieces land at 0, 15, 30, 45 and 60.
			position.x = position.x + (width * i) - (offsetX * i);
			piece.transform.position = position;

			// Add it to pool
			pool.Add(piece.gameObject);

			// Remember original pos for reset
			originalPoses.Add(piece.transform.localPosition);
		}

		rightTransform = pool[rightIndex].transform;
	}

	private void SwitchLastPart()
	{
		piece = pool[0];

		// The recycled piece must carry a BackgroundSkin component.
		piece.GetComponent<BackgroundSkin>().GenerateRandomSkin();

		position = rightTransform.position;
		// A rightmost piece at 60 sends the moved piece to 75.
		position.x = position.x + width - offsetX;

		piece.transform.position = position;

		// Moving the piece from the front of the list to the back keeps the list ordered left to
		// right.
		pool.Remove(piece.gameObject);
		pool.Add(piece.gameObject);

		rightTransform = pool[rightIndex].transform;
	}


	private void Reset()
	{
		for (int i = 0; i < pool.Count; i++)
		{
			// Reset Position
			pool[i].transform.localPosition = originalPoses[i];
		}
	}

}
