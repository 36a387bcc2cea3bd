/*
 * Holds 99 ctHarmonic references in properties named H1 to H99. The constructor gives each
 * property its own new instance, so a fresh object has no null slot until a setter stores one.
 * There is no indexer, collection or H0: code that wants the n-th entry must name its property.
 */
namespace PowerStudio
{
    /// <summary>
    /// Numbering runs from 1 to 99. The number in each property name gives both its place in the
    /// constructor and its declaration order.
    /// </summary>
    public class ctHarmonics
    {
        /// <summary>
        /// Creates 99 separate ctHarmonic objects, one per property, so no two properties share an
        /// instance and changing one leaves the others alone. The assignments are independent, so
        /// their order has no effect.
        /// </summary>
        public ctHarmonics()
        {
            // H1 is the first slot; there is no zero-numbered property.
            H1 = new ctHarmonic();
            H2 = new ctHarmonic();
            H3 = new ctHarmonic();
            H4 = new ctHarmonic();
            H5 = new ctHarmonic();
            H6 = new ctHarmonic();
            H7 = new ctHarmonic();
            H8 = new ctHarmonic();
            H9 = new ctHarmonic();
            H10 = new ctHarmonic();
            H11 = new ctHarmonic();
            H12 = new ctHarmonic();
            H13 = new ctHarmonic();
            H14 = new ctHarmonic();
            H15 = new ctHarmonic();
            H16 = new ctHarmonic();
            H17 = new ctHarmonic();
            H18 = new ctHarmonic();
            H19 = new ctHarmonic();
            H20 = new ctHarmonic();
            H21 = new ctHarmonic();
            H22 = new ctHarmonic();
            H23 = new ctHarmonic();
            H24 = new ctHarmonic();
            H25 = new ctHarmonic();
            H26 = new ctHarmonic();
            H27 = new ctHarmonic();
            H28 = new ctHarmonic();
            H29 = new ctHarmonic();
            H30 = new ctHarmonic();
            H31 = new ctHarmonic();
            H32 = new ctHarmonic();
            H33 = new ctHarmonic();
            H34 = new ctHarmonic();
            H35 = new ctHarmonic();
            H36 = new ctHarmonic();
            H37 = new ctHarmonic();
            H38 = new ctHarmonic();
            H39 = new ctHarmonic();
            H40 = new ctHarmonic();
            H41 = new ctHarmonic();
            H42 = new ctHarmonic();
            H43 = new ctHarmonic();
            H44 = new ctHarmonic();
            H45 = new ctHarmonic();
            H46 = new ctHarmonic();
            H47 = new ctHarmonic();
            H48 = new ctHarmonic();
            H49 = new ctHarmonic();
            // Slot 50, halfway through the sequence, is created the same way as every other slot.
            H50 = new ctHarmonic();
            H51 = new ctHarmonic();
            H52 = new ctHarmonic();
            H53 = new ctHarmonic();
            H54 = new ctHarmonic();
            H55 = new ctHarmonic();
            H56 = new ctHarmonic();
            H57 = new ctHarmonic();
            H58 = new ctHarmonic();
            H59 = new ctHarmonic();
            H60 = new ctHarmonic();
            H61 = new ctHarmonic();
            H62 = new ctHarmonic();
            H63 = new ctHarmonic();
            H64 = new ctHarmonic();
            H65 = new ctHarmonic();
            H66 = new ctHarmonic();
            H67 = new ctHarmonic();
            H68 = new ctHarmonic();
            H69 = new ctHarmonic();
            H70 = new ctHarmonic();
            H71 = new ctHarmonic();
            H72 = new ctHarmonic();
            H73 = new ctHarmonic();
            H74 = new ctHarmonic();
            H75 = new ctHarmonic();
            H76 = new ctHarmonic();
            H77 = new ctHarmonic();
            H78 = new ctHarmonic();
            H79 = new ctHarmonic();
            H80 = new ctHarmonic();
            H81 = new ctHarmonic();
            H82 = new ctHarmonic();
            H83 = new ctHarmonic();
            H84 = new ctHarmonic();
            H85 = new ctHarmonic();
            H86 = new ctHarmonic();
            H87 = new ctHarmonic();
            H88 = new ctHarmonic();
            H89 = new ctHarmonic();
            H90 = new ctHarmonic();
            H91 = new ctHarmonic();
            H92 = new ctHarmonic();
            H93 = new ctHarmonic();
            H94 = new ctHarmonic();
            H95 = new ctHarmonic();
            H96 = new ctHarmonic();
            H97 = new ctHarmonic();
            H98 = new ctHarmonic();
            // After this last assignment, all 99 properties refer to distinct, non-null objects.
            H99 = new ctHarmonic();
        }

        /// <summary>
        /// Each property is a plain auto-property with a public getter and setter. Nothing
        /// validates an assignment, so a caller can store null or another slot's object.
        /// </summary>
        public ctHarmonic H1
        {
            get;
            set;
        }

        public ctHarmonic H2
        {
            get;
            set;
        }

        public ctHarmonic H3
        {
            get;
            set;
        }

        public ctHarmonic H4
        {
            get;
            set;
        }

        public ctHarmonic H5
        {
            get;
            set;
        }

        public ctHarmonic H6
        {
            get;
            set;
        }

        public ctHarmonic H7
        {
            get;
            set;
        }

        public ctHarmonic H8
        {
            get;
            set;
        }

        public ctHarmonic H9
        {
            get;
            set;
        }

        /// <summary>
        /// H10 follows the same pattern as every slot: reading it returns whatever reference was
        /// last stored.
        /// </summary>
        public ctHarmonic H10
        {
            get;
            set;
        }

        public ctHarmonic H11
        {
            get;
            set;
        }

        public ctHarmonic H12
        {
            get;
            set;
        }

        public ctHarmonic H13
        {
            get;
            set;
        }

        public ctHarmonic H14
        {
            get;
            set;
        }

        public ctHarmonic H15
        {
            get;
            set;
        }

        public ctHarmonic H16
        {
            get;
            set;
        }

        public ctHarmonic H17
        {
            get;
            set;
        }

        public ctHarmonic H18
        {
            get;
            set;
        }

        public ctHarmonic H19
        {
            get;
            set;
        }

        public ctHarmonic H20
        {
            get;
            set;
        }

        public ctHarmonic H21
        {
            get;
            set;
        }

        public ctHarmonic H22
        {
            get;
            set;
        }

        public ctHarmonic H23
        {
            get;
            set;
        }

        public ctHarmonic H24
        {
            get;
            set;
        }

        public ctHarmonic H25
        {
            get;
            set;
        }

        public ctHarmonic H26
        {
            get;
            set;
        }

        public ctHarmonic H27
        {
            get;
            set;
        }

        public ctHarmonic H28
        {
            get;
            set;
        }

        public ctHarmonic H29
        {
            get;
            set;
        }

        public ctHarmonic H30
        {
            get;
            set;
        }

        /// <summary>
        /// Assigning another property's object here makes two names refer to one instance, so a
        /// change through either name shows in both.
        /// </summary>
        public ctHarmonic H31
        {
            get;
            set;
        }

        public ctHarmonic H32
        {
            get;
            set;
        }

        public ctHarmonic H33
        {
            get;
            set;
        }

        public ctHarmonic H34
        {
            get;
            set;
        }

        public ctHarmonic H35
        {
            get;
            set;
        }

        public ctHarmonic H36
        {
            get;
            set;
        }

        public ctHarmonic H37
        {
            get;
            set;
        }

        public ctHarmonic H38
        {
            get;
            set;
        }

        public ctHarmonic H39
        {
            get;
            set;
        }

        public ctHarmonic H40
        {
            get;
            set;
        }

        public ctHarmonic H41
        {
            get;
            set;
        }

        public ctHarmonic H42
        {
            get;
            set;
        }

        public ctHarmonic H43
        {
            get;
            set;
        }

        public ctHarmonic H44
        {
            get;
            set;
        }

        public ctHarmonic H45
        {
            get;
            set;
        }

        public ctHarmonic H46
        {
            get;
            set;
        }

        public ctHarmonic H47
        {
            get;
            set;
        }

        public ctHarmonic H48
        {
            get;
            set;
        }

        public ctHarmonic H49
        {
            get;
            set;
        }

        /// <summary>
        /// H50 keeps the constructor's instance only until some caller replaces it through the
        /// public setter.
        /// </summary>
        public ctHarmonic H50
        {
            get;
            set;
        }

        public ctHarmonic H51
        {
            get;
            set;
        }

        public ctHarmonic H52
        {
            get;
            set;
        }

        public ctHarmonic H53
        {
            get;
            set;
        }

        public ctHarmonic H54
        {
            get;
            set;
        }

        public ctHarmonic H55
        {
            get;
            set;
        }

        public ctHarmonic H56
        {
            get;
            set;
        }

        public ctHarmonic H57
        {
            get;
            set;
        }

        public ctHarmonic H58
        {
            get;
            set;
        }

        public ctHarmonic H59
        {
            get;
            set;
        }

        public ctHarmonic H60
        {
            get;
            set;
        }

        public ctHarmonic H61
        {
            get;
            set;
        }

        public ctHarmonic H62
        {
            get;
            set;
        }

        public ctHarmonic H63
        {
            get;
            set;
        }

        public ctHarmonic H64
        {
            get;
            set;
        }

        public ctHarmonic H65
        {
            get;
            set;
        }

        public ctHarmonic H66
        {
            get;
            set;
        }

        public ctHarmonic H67
        {
            get;
            set;
        }

        public ctHarmonic H68
        {
            get;
            set;
        }

        public ctHarmonic H69
        {
            get;
            set;
        }

        public ctHarmonic H70
        {
            get;
            set;
        }

        public ctHarmonic H71
        {
            get;
            set;
        }

        public ctHarmonic H72
        {
            get;
            set;
        }

        public ctHarmonic H73
        {
            get;
            set;
        }

        public ctHarmonic H74
        {
            get;
            set;
        }

        public ctHarmonic H75
        {
            get;
            set;
        }

        public ctHarmonic H76
        {
            get;
            set;
        }

        public ctHarmonic H77
        {
            get;
            set;
        }

        public ctHarmonic H78
        {
            get;
            set;
        }

        public ctHarmonic H79
        {
            get;
            set;
        }

        public ctHarmonic H80
        {
            get;
            set;
        }

        public ctHarmonic H81
        {
            get;
            set;
        }

        public ctHarmonic H82
        {
            get;
            set;
        }

        public ctHarmonic H83
        {
            get;
            set;
        }

        public ctHarmonic H84
        {
            get;
            set;
        }

        public ctHarmonic H85
        {
            get;
            set;
        }

        public ctHarmonic H86
        {
            get;
            set;
        }

        public ctHarmonic H87
        {
            get;
            set;
        }

        public ctHarmonic H88
        {
            get;
            set;
        }

        public ctHarmonic H89
        {
            get;
            set;
        }

        /// <summary>
        /// Slots carry no range or order rule among themselves, so any slot can be set or cleared
        /// on its own.
        /// </summary>
        public ctHarmonic H90
        {
            get;
            set;
        }

        public ctHarmonic H91
        {
            get;
            set;
        }

        public ctHarmonic H92
        {
            get;
            set;
        }

        public ctHarmonic H93
        {
            get;
            set;
        }

        public ctHarmonic H94
        {
            get;
            set;
        }

        public ctHarmonic H95
        {
            get;
            set;
        }

        public ctHarmonic H96
        {
            get;
            set;
        }

        public ctHarmonic H97
        {
            get;
            set;
        }

        public ctHarmonic H98
        {
            get;
            set;
        }

        /// <summary>
        /// H99 is the highest-numbered slot; a 100th entry would need a new property and a new
        /// constructor line.
        /// </summary>
        public ctHarmonic H99
        {
            get;
            set;
        }
    }
}
