/*
 * Pairs an ID with its translations, indexed by language value.
 */
using UnityEngine;
using System.Collections.Generic;

public class Word {

    public string ID;
	public List<string> words = new List<string>();
}
