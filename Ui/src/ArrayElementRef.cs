internal sealed class ArrayElementRef : IArrayElement
{
    private System.Array array;

    public System.Array GetArray()
    {
        return this.array;
    }

    public void SetArray(System.Array array)
    {
        this.array = array;
    }

    private long index;

    public long GetIndex()
    {
        return this.index;
    }

    public void SetIndex(long index)
    {
        this.index = index;
    }

    /// <summary>
    /// Reads and writes go through the stored array at the stored index. A null array or an index
    /// outside its bounds throws here, not when the fields are set.
    /// </summary>
    public override object dje_zFT2REEW2MQTQ92RQ22ZLJ6WA894HTE273Y9CKRJNZ652HXKBW4TZGJSHNYGRNW72HTBYTDJ42WEB4ZFT6MXW5_ejd
    {
        get
        {
            return this.array.GetValue(this.index);
        }

        set
        {
            this.array.SetValue(value, this.index);
        }
    }

    public override dje_qAVHAL2B7UJM8MFAWC86CDRLYNTLE7548EY4MFQHAQKLE37CJDEYA_ejd dje_zCAASTKDCAS852TZSHQ6ST59QVHMDNEKT63E4QRNQFBP6F8MT6JHBX5SAPY484Q7P9NU5S8LTHYHZTHL4MFL83MW2SZP2ZZGSTW_ejd(dje_qAVHAL2B7UJM8MFAWC86CDRLYNTLE7548EY4MFQHAQKLE37CJDEYA_ejd source)
    {
        this.dje_zCH9EGTNFWBWA59BYEH4QEKERMMCDNA7TPZ_ejd(source.dje_zDXV296CNDUDJ7DPYBDSU29EAZJQQ_ejd());
        // Only tag 24 is accepted, so a source of any other kind throws instead of being copied in
        // part.
        switch (source.dje_zZP4A4J9DDNZRVU55F72ENJHSSKS5CUBDYUAJSZJWJ6YBWEZ_ejd())
        {
            case 24:
                {
                    // The cast assumes tag 24 always means an ArrayElementRef. Reusing that tag
                    // for another type would make this throw InvalidCastException.
                    ArrayElementRef element = (ArrayElementRef)(source);

                    // Only the array reference is taken, so both elements then read and write the
                    // same array.
                    this.SetArray(element.GetArray());
                    this.SetIndex(element.GetIndex());
                    this.dje_zJ49TYDJS3V58GULK88TU7RQBMGZC8MTE5A_ejd(element.dje_zQAR2KL3R6FRAVRF7MK7C7J7VCCVSRJMH9B28U9TFM2A2KM2_ejd());
                }
                break;

            default:
                {
                    throw new System.ArgumentOutOfRangeException();
                }
        }

        return this;
    }

    public override dje_qAVHAL2B7UJM8MFAWC86CDRLYNTLE7548EY4MFQHAQKLE37CJDEYA_ejd dje_zHND2FEKJXP2UGM4LWWPG3YJNUAQTTPFXP7BKZ2MQF4HB5WKKZWCFK23ASQCSPKFTLSUWFSN8QDWSMKYC5AHNTAFDK5VA_ejd()
    {
        // The clone shares the array with this element. A write through either one is seen by the
        // other.
        ArrayElementRef clone = new ArrayElementRef()
        {
            array = this.array,
            index = this.index,
        };
        clone.dje_zJ49TYDJS3V58GULK88TU7RQBMGZC8MTE5A_ejd(this.dje_zQAR2KL3R6FRAVRF7MK7C7J7VCCVSRJMH9B28U9TFM2A2KM2_ejd());
        clone.dje_zCH9EGTNFWBWA59BYEH4QEKERMMCDNA7TPZ_ejd(this.dje_zDXV296CNDUDJ7DPYBDSU29EAZJQQ_ejd());
        return clone;
    }

    /// <summary>
    /// Throws InvalidCastException when other is not an ArrayElementRef. A null other throws
    /// NullReferenceException.
    /// </summary>
    public override bool dje_zGQUWWMFWJ6MRGDUPL78MJ9R76YFT6GSGHRFVRX4BNBPRU9XEJ969B8NMKGCWUSRQKJ6KR6VUYB29BPLQQYLP4NG6J3F2GTTJBQ_ejd(IArrayElement other)
    {
        ArrayElementRef element = (ArrayElementRef)(other);

        // Equal only when both point at the very same array instance and index. Two arrays with
        // equal contents still compare unequal.
        return this.GetIndex() == element.GetIndex() && object.ReferenceEquals(this.GetArray(), element.GetArray());
    }
}
