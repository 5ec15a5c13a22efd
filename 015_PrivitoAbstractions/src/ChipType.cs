namespace Privito.Abstractions
{
    /// <summary>
    /// Chip types (products) within the chip families. Zero means unknown. Leaf databases name
    /// their chips by these member names. Most families have one chip type named like the family;
    /// ChipTypeExtensions holds the type to family table and ProductCodes the wire codes.
    /// </summary>
    public enum ChipType
    {
        None = 0,
        Unknown = None,
        Unspecified = None,
        NotApplicable,
        All,

        // HDBaseT generation 1 (codes read from the Ayalon firmware info and bonding register)
        Ayalon,
        AYLCTAPRD,
        HD011,
        VCN2K,
        Va10430,
        Gen1Plus,
        Rudi,

        // HDBaseT generation 2
        Dan,
        Colligo,
        Mara,
        Sherman_RevA,
        Sherman_RevB,

        // HDBaseT generation 3
        Vs3K,
        VS3000,
        VS6320,
        VS6321,
        Vs6620,
        Gen3_FXO,
        Gen3_ZC,
        Gen3_Select_SIP,
        Gen3_Select_Isolated,
        Gen3_ZC_Select_Isolated,
        Gen3_Ethernet,
        IoPhoenix00,
        IoPhoenix01,
        IoPhoenixBootLoader,
        Generic,
        Exceed,
        Exceed41000,
        Va41000,
        Va41xx,
        VA41620,
        VA41629,
        Va6000,
        VA6K,
        VA6003,
        Va6100,
        Callisto,
        Callisto6xx,
        Cheetah,
        Puma,
        VC500,
        IC_VENICE_V1,
        Eagle,
        HawkEye,
        HawkEyeHf2Tx,
        HawkEyeHf3Tx,
        SpidermanEQ,
        SdiTx,
        VN8825B00,

        // A-PHY
        Va7000,
        Va7031,
        Va7031Ip,
        Va7044,
        Gen3_APhy_M,
        Gen3_APhy_G4,

        // Other chips
        Lattice,
        IT6670,
        Sil9396EQ,
        Sil9396TR,
        S5_0X10001000,
    }
}
