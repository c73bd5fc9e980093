/*
 * Static helpers for a Unity game: creating managers, moving objects under the current scene's
 * root, scene changes behind a fade, null-tolerant setters for active state, scale, text, shaders
 * and sprites, and small number and array routines. Most helpers return quietly when handed null
 * instead of throwing. The scene helpers read the SceneManager singleton and its CurrentScene, so
 * they do nothing until a scene is loaded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PRIRORA.UI;

public static class UtilityLib {
	/// <summary>
	/// Returns null without constructing anything when parent is null; otherwise the new manager
	/// gets Initialize with the forwarded params before SetParent attaches it.
	/// </summary>
	public static T CreateManager<T>(Manager parent, params object[] param) where T : Manager, new() {
		if (parent == null) {
			return null;
		}

		T retVal = new T();
		retVal.Initialize(param);
		retVal.SetParent(parent);
		return retVal;
	}

	public static void SetParentToCurrentScene(GameObject obj) {
		if (obj == null) {
			return;
		}
		
		SetParentToCurrentScene(obj.transform);
	}

	/// <summary>
	/// Exits when there is no SceneManager, no current scene or no scene root, leaving the
	/// transform's parent as it was.
	/// </summary>
	public static void SetParentToCurrentScene(Transform trans) {
		if (SceneManager.Instance == null) {
			return;
		}

		Scene curScene = SceneManager.Instance.CurrentScene;
		if (curScene == null || curScene.Root == null) {
			return;
		}

		trans.parent = curScene.Root.transform;
	}

    /// <summary>
    /// Deactivates the current scene's UIManager, then starts the fade; the replacement scene is
    /// only swapped in when the transition calls back the delegate.
    /// </summary>
    public static void ReplaceCurrentSceneTransition<T>(TransitionAnimationManager.TransitionTypes type) where T : Scene, new() {
        if (SceneManager.Instance == null || SceneManager.Instance.CurrentScene == null) {
            return;
        }

        SceneManager.Instance.CurrentScene.UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate() {
            SceneManager.Instance.ReplaceCurrentScene<T>();
        });
    }

    /// <summary>
    /// Same flow as the replace variant, but the callback adds T as a child of the current scene
    /// instead of replacing it.
    /// </summary>
    public static void SetCurrentSceneChildWithTransition<T>(TransitionAnimationManager.TransitionTypes type) where T : Scene, new() {
        if (SceneManager.Instance == null || SceneManager.Instance.CurrentScene == null) {
            return;
        }

        SceneManager.Instance.CurrentScene.UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate () {
            SceneManager.Instance.SetCurrentSceneChild<T>();
        });
    }

    /// <summary>
    /// A null params array and an empty one both give false; only a null element inside the array
    /// gives true.
    /// </summary>
    public static bool CheckIfOneIsNull(params object[] param) {
		if (param != null) {
			foreach (object obj in param) {
				if (obj == null) {
					return true;
				}
			}
		}
		return false;
	}

	public static void SafeDestroy(GameObject gameObj) {
		if (gameObj != null) {
			GameObject.Destroy(gameObj);
		}
	}

	/// <summary>
	/// Both arrays in one, first then second; either may be null.
	/// </summary>
	public static SVGImporter.SVGRenderer[] AppendRenderers(SVGImporter.SVGRenderer[] first, SVGImporter.SVGRenderer[] second) {
		if (first == null) return second;
		if (second == null) return first;
		SVGImporter.SVGRenderer[] result = new SVGImporter.SVGRenderer[first.Length + second.Length];
		first.CopyTo(result, 0);
		second.CopyTo(result, first.Length);
		return result;
	}

	public static void SafeSetActive(this GameObject gameObj, bool isActive) {
		if (gameObj != null) {
			gameObj.SetActive(isActive);
		}
	}

	public static void SafeSetActive(this Transform gameObj, bool isActive) {
		if (gameObj != null) {
			SafeSetActive(gameObj.gameObject, isActive);
		}
	}

	public static void SetLossyScale(this GameObject gObj, Vector3 newScale) {
		if (gObj != null) {
			SetLossyScale(gObj.transform, newScale);
		}
	}

	/// <summary>
	/// Divides the wanted world scale by the parent's lossy scale on each axis, so a parent of
	/// (2,4,0) and a target of (1,1,1) give a local scale of (0.5,0.25,0); an axis whose parent
	/// scale is zero stays 0.
	/// </summary>
	public static void SetLossyScale(this Transform trans, Vector3 newScale) {
		if (trans == null) {
			return;
		}

		if (trans.parent == null) {
			trans.localScale = newScale;
		} else {
			Vector3 desiredLocalScale = Vector3.zero;
			if (trans.parent.lossyScale.x != 0f) {
				desiredLocalScale.x = newScale.x / trans.parent.lossyScale.x;
			}
			if (trans.parent.lossyScale.y != 0f) {
				desiredLocalScale.y = newScale.y / trans.parent.lossyScale.y;
			}
			if (trans.parent.lossyScale.z != 0f) {
				desiredLocalScale.z = newScale.z / trans.parent.lossyScale.z;
			}

			trans.localScale = desiredLocalScale;
		}
	}

	/// <summary>
	/// Applies the layer and order to any Renderer on the transform, and for a TextMesh also swaps
	/// its material's shader to the one loaded from Resources.
	/// </summary>
	public static void ChangeSortingLayer(Transform rendererTransform, string sortingLayerName, int sortingOrder) {
		if (rendererTransform == null) {
			Debug.LogWarning("Transform is null");
			return;
		}

		Renderer rend = rendererTransform.GetComponent<Renderer>();
		if (rend != null) {
			rend.sortingLayerName = sortingLayerName;
			rend.sortingOrder = sortingOrder;
		}

		TextMesh tMesh = rendererTransform.GetComponent<TextMesh>();
		if (tMesh != null) { //assume normal TextMesh
			MeshRenderer meshRend = rendererTransform.GetComponent<MeshRenderer>();
			meshRend.material.shader = Resources.Load<Shader>("Test/MaskedText");
		}
	}

	public static void ChangeText(this UIText textRoot, string newText) {
		if (textRoot == null) {
			return;
		}

		textRoot.text = newText;
	}

	/// <summary>
	/// Prefers a TextMeshPro on the transform; otherwise it hands over whatever GetComponent
	/// returns for TextMesh, and that overload does nothing when none is found.
	/// </summary>
	public static void ChangeText(this Transform textRoot, string newText) {
		if (textRoot == null) {
			return;
		}

		TextMeshPro textComponent = textRoot.GetComponent<TextMeshPro>();
		if (textComponent != null) { //it's TextMeshPro
			ChangeText(textComponent, newText);
		} else { //it's TextMesh
			ChangeText(textRoot.GetComponent<TextMesh>(), newText);
		}
	}

	public static void ChangeText(this TextMesh tMesh, string newText) {
		if (tMesh != null) {
			tMesh.text = newText;
		}
	}

	public static void ChangeText(this TextMeshPro tMesh, string newText) {
		if (tMesh != null) {
			tMesh.text = newText;
		}
	}

	/// <summary>
	/// Passing true to GetComponentsInChildren includes inactive objects as well as the root
	/// itself, so every TextMesh and TextMeshPro below the root gets the same text.
	/// </summary>
	public static void ChangeAllText(Transform textRoot, string newText) {
		if (textRoot == null) {
			return;
		}

		TextMesh[] allTextMesh = textRoot.GetComponentsInChildren<TextMesh>(true);
		if (allTextMesh != null) {
			foreach (TextMesh tMesh in allTextMesh) {
				ChangeText(tMesh, newText);
			}
		}

		TextMeshPro[] allTextMeshPro = textRoot.GetComponentsInChildren<TextMeshPro>(true);
		if (allTextMeshPro != null) {
			foreach (TextMeshPro tMesh in allTextMeshPro) {
				ChangeText(tMesh, newText);
			}
		}
	}

	public static void ChangeTextShader(Transform textRoot, Shader newShader) {
		if (textRoot == null || newShader == null) {
			return;
		}

		MeshRenderer thisRenderer = textRoot.GetComponent<MeshRenderer>();
		if (thisRenderer != null && thisRenderer.material != null) {
			thisRenderer.material.shader = newShader;
		}
	}

	public static void ChangeSprite(Transform rendRoot, Sprite newSprite) {
		if (rendRoot == null) {
			return;
		}

		ChangeSprite(rendRoot.GetComponent<SpriteRenderer>(), newSprite);
	}

	public static void ChangeSprite(SpriteRenderer rend, Sprite newSprite) {
		if (rend != null) {
			rend.sprite = newSprite;
		}
	}

	/// <summary>
	/// Walks the digits from the right, prepending each and adding a comma after every third unless
	/// it was the last digit: 1234567 gives "1,234,567", and 123456 gives "123,456" with no leading
	/// comma.
	/// </summary>
	public static string AddCommaToInt(int score) {
		string stringVal = score.ToString();
		string retVal = string.Empty;
		for (int i = 0; i < stringVal.Length; ++i) {
			retVal = stringVal[(stringVal.Length - i) - 1] + retVal;
			if ((i + 1) % 3 == 0 && i != (stringVal.Length - 1)) {
				retVal = "," + retVal;
			}
		}
		return retVal;
	}

	/// <summary>
	/// Picks an index by cumulative weight: for [0.2, 0.5, 0.3] and a roll of 0.6 the running bound
	/// reaches 0.7 at index 1, which is returned. If the weights add up to less than the roll, -1
	/// is returned.
	/// </summary>
	public static int GetIndexFromProbabilityArray(float[] probabilityArray) {
		if (probabilityArray == null) {
			return -1;
		}

		float randValue = UnityEngine.Random.Range(0f, 1f);
		float lowerBound = 0f;

		for (int i = 0; i < probabilityArray.Length; ++i) {
			if (probabilityArray[i] == 0f) { //skip empty probabilities because we want to return something even if the randValue is exactly 0
				continue;
			}

			lowerBound += probabilityArray[i];

			if (randValue <= lowerBound) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Walks from the last slot down, swapping each slot with a random index in [0, i], so every
	/// element can end in any position.
	/// </summary>
	public static void ShuffleArray<T>(ref T[] thisArray) {
		for (int i = thisArray.Length - 1; i >= 0; --i) {
			int randVal = UnityEngine.Random.Range(0, i + 1); //can be the same so might have same element!!! Oh well...
			T temp = thisArray[i];
			thisArray[i] = thisArray[randVal];
			thisArray[randVal] = temp;
		}
	}

	/// <summary>
	/// Gives a zero-based month index by case-insensitive substring match, checked in calendar
	/// order so the first hit wins; "1 March" gives 2, and null, empty or unmatched text gives -1.
	/// </summary>
	public static int GetMonthIndex(string monthName) {
		int retVal = -1;

		if (string.IsNullOrEmpty(monthName) || monthName.Length < 1) {
			return retVal;
		}

		monthName = monthName.ToLower();
		if (monthName.Contains("january")) {
			retVal = 0;
		} else if (monthName.Contains("february")) {
			retVal = 1;
		} else if (monthName.Contains("march")) {
			retVal = 2;
		} else if (monthName.Contains("april")) {
			retVal = 3;
		} else if (monthName.Contains("may")) {
			retVal = 4;
		} else if (monthName.Contains("june")) {
			retVal = 5;
		} else if (monthName.Contains("july")) {
			retVal = 6;
		} else if (monthName.Contains("august")) {
			retVal = 7;
		} else if (monthName.Contains("september")) {
			retVal = 8;
		} else if (monthName.Contains("october")) {
			retVal = 9;
		} else if (monthName.Contains("november")) {
			retVal = 10;
		} else if (monthName.Contains("december")) {
			retVal = 11;
		}

		return retVal;
	}

	/// <summary>
	/// Logs the mean, min, max and the population standard deviation (divided by n, not n-1): [2,
	/// 4] gives an average of 3 and a deviation of 1.
	/// </summary>
	public static void PrintStats(float[] results) {
		if (results == null || results.Length == 0) {
			return;
		}

		float sum = 0f;
		float minVal = float.MaxValue;
		float maxVal = float.MinValue;
		for (int i = 0; i < results.Length; ++i) {
			sum += results[i];
			if (results[i] < minVal) {
				minVal = results[i];
			}
			if (results[i] > maxVal) {
				maxVal = results[i];
			}
		}
		float average = sum / results.Length;

		float temp = 0f;
		for (int i = 0; i < results.Length; ++i) {
			temp += Mathf.Pow(results[i] - average, 2);
		}

		float standardDeviation = Mathf.Sqrt(temp / results.Length);

		Debug.Log("average out of " + results.Length + " tries: " + average);
		Debug.Log("min value: " + minVal + " |max value: " + maxVal);
		Debug.Log("standard deviation: " + standardDeviation);
	}

	/// <summary>
	/// Copies the ints into a float array so the float overload computes and logs the same
	/// statistics.
	/// </summary>
	public static void PrintStats(int[] results) {
		if (results == null || results.Length == 0) {
			return;
		}

		float[] floatArr = new float[results.Length];
		for (int i = 0; i < results.Length; ++i) {
			floatArr[i] = results[i];
		}

		PrintStats(floatArr);
	}
}
