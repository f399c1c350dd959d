/*
 * Samples a million hashes. Each hash is the sum of the products of 32 random uppercase letters
 * with the cycled characters of a fixed key. It logs the odd and even counts and the minimum and
 * maximum counts across the 100 buckets of hash modulo 100. Everything runs in Start and nothing
 * is drawn.
 */
using UnityEngine;

public class HashTests : MonoBehaviour 
{
	public HashTests()
	{
	}

	int GenerateRandomHash()
	{
		string s = "";
		for ( int i = 0; i < 32;  i++ ) 
		{
			char chara2 = (char) (65 + Random.Range (0, 26));			
			s += chara2;
		} 

		string multbuy_level = "AB_Mix_Test";
		int result_hash = 0;
		for (int i = 0; i < 32; i++) {
			int CharIndex = i % multbuy_level.Length;
			result_hash += (s [i] * multbuy_level [CharIndex]);
		}

		return result_hash;
	}

	// Use this for initialization
	void Start () 
	{
		int numOdds = 0;
		int numEvens = 0;
		int[] chartLikeFormat = new int[100];

		int numSamples = 1000000;
		for( int i = 0; i < numSamples; i++ )
		{
			int hash = GenerateRandomHash();

			// Every product of two positive character codes is positive, so hash % 100 stays
			// within 0 to 99.
			chartLikeFormat[hash%100]++;

			if (hash % 2 == 1) {
				numOdds++;
			} else {
				numEvens++;
			}
		}

		Debug.Log( "ODDS: " + numOdds );
		Debug.Log( "EVENS: " + numEvens );

		int chartMax = 0;
		int chartMin = int.MaxValue;
		int totalDeviation = 0;

		for( int i = 0; i < 100; i++ )
		{
			chartMax = Mathf.Max(chartLikeFormat[i], chartMax);
			chartMin = Mathf.Min(chartLikeFormat[i], chartMin);
			totalDeviation += Mathf.Abs(chartLikeFormat[i] - (numSamples/100));
		}

		Debug.Log("MIN: " + chartMin + " MAX: " + chartMax + " VARIATION AVERAGE: " + totalDeviation/numSamples);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
