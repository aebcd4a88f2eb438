/*
 * Holds the parsed CSV columns as parallel lists, where index i in every list is row i.
 */
using System.Collections.Generic;

public class Localizator {

	public List<string> ID;
	public List<string> ENG;
	public List<string> RUS;
	public List<string> CHN;
	public List<string> KOR;
	public List<string> JPN;
	public List<string> ESP;
	public List<string> FRA;
	public List<string> GER;


}
