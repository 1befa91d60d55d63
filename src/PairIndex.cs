/*
 * Value type for a grid cell (h, v) with an attached value that defaults to -1.
 */
using UnityEngine;

public struct PairIndex
{
    public int h;
    public int v;
    public int value;

    public PairIndex(int _h, int _v, int _value = -1){
        h = _h;
        v = _v;
        value = _value;
    }

    public override string ToString ()
    {
        return string.Format ("H:{0}, V:{1}, Value:{2}", this.h, this.v, this.value);
    }

	public int Distance(PairIndex pi) {		
		// Manhattan distance: (0,0) to (2,3) gives 5.
		return Mathf.Abs( this.h - pi.h ) + Mathf.Abs( this.v - pi.v );
	}

	public bool Equals (PairIndex pi)
	{
		return (this.h == pi.h && this.v == pi.v && value == pi.value);
	}
	
	public override int GetHashCode ()
	{
		return h ^ v;
	}
}
