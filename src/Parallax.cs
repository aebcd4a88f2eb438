using System.Collections.Generic;
using UnityEngine;

public class Parallax : MonoBehaviour
{

	public float smoothing = 1f;
	public float vParallaxAcceleration = 0.5f;

	[Tooltip("Слои бэкграунда.")]
	public Transform[] layers;





	private Transform cam;

	// Позиция камеры на прошлом шаге
	private Vector3 previousCamPos;


	// How much will *this* backgorund layer move based on parallax effect? 
	private float[] parallaxScales;

    private float parallaxX;
	private float parallaxY;
    // *Target* Position of this background layer based on paralax scale * parallaxX and its current position
    private float backgroundTargetPosX;
	private float backgroundTargetPosY;
    // Vector Position = targetPosX (for X axis) + current position (for Y axis)
    private Vector3 backgroundTargetPos;

	private List<Vector3> origPosLayer = new List<Vector3>();


	private void Awake()
	{
		cam = Camera.main.transform;
		Restart.OnRestart += Reset;

		foreach (Transform item in layers)
		{
			origPosLayer.Add(item.localPosition);
		}

    }

	private void OnDestroy()
	{
		Restart.OnRestart -= Reset;
	}

	


	private void Start()
	{
		// Инициализация позиции на шаге 0 для расчётов параллаксного эффекта
		previousCamPos = cam.position;

		// Инициализация параллак шага (во сколько раз будет двигаться задник) для каждого отдельного задника
		parallaxScales = new float[layers.Length];

		for (int i = 0; i < layers.Length; i++)
		{
            // Инициализация параллакс шага равным расстоянию по оси Z задника до камеры и умноженным на -1
            // Нужно для того чтобы задники оставались в одинаковых локациях относительно камеры (параллакс-эффект)
            parallaxScales[i] = layers[i].localPosition.z * -1f;
		}
	}


	private void Update()
	{
		for (int i = 0; i < layers.Length; i++)
		{
			// Получение сдвига относительно прошлого шага
			parallaxX = (previousCamPos.x - cam.position.x) * parallaxScales[i];
			parallaxY = (previousCamPos.y - cam.position.y) * parallaxScales[i];

			// Рассчёт конечной позиции задника по положению текущего задника и его смещению
			backgroundTargetPosX = layers[i].localPosition.x + parallaxX;
			// Vertical parallax is damped by vParallaxAcceleration, so with 0.5 the layer moves
			// half as much vertically as horizontally.
			backgroundTargetPosY = layers[i].localPosition.y + (parallaxY * vParallaxAcceleration);

			// Создание вектора новой позиции
			backgroundTargetPos = new Vector3(backgroundTargetPosX, backgroundTargetPosY, layers[i].localPosition.z);

			// Смещение задника (Задник станет линейно смещаться к целевой позиции, а не просто перехоодить к ней)
			layers[i].localPosition = Vector3.Lerp(layers[i].localPosition, backgroundTargetPos, Time.deltaTime * smoothing);
		}

		// Обновление информации о позиции камеры
		previousCamPos = cam.position;
	}

	private void Reset()
	{
		// Resets the previous camera position so the first frame after a restart does not see a
		// jump.
		previousCamPos = Restart.origCamPos;

		for (int i = 0; i < origPosLayer.Count; i++)
		{
			layers[i].localPosition = origPosLayer[i];
		}

	}
}
