/*
 * Names every function key: digits, decimal and double zero, confirm and cancel, arrows, cart
 * editing, letter-group keys paired with a digit, and sales actions such as pay, discount, hold
 * and order point handling.
 */
namespace ObsaLin.Applications
{
    public enum SmartMovFunctionKey
    {
        /// <summary>
        /// Zero through Nine come first, so their underlying values are 0 through 9 and equal the
        /// digit each names.
        /// </summary>
        Zero, One, Two, Three, Four, Five, Six, Seven, Eight, Nine,
        Decimal,
        DoubleZero,
        Cancel, OK, OKWithReceipt,
        Backspace,
        No, None, KeyboardLinked,
        Up,
        Down,
        Left,
        Right,
        CartUp,
        CartDown,
        CartDelete,
        Plus, Minus,
        Search,
        Hold,
        symbol7,
        abc8,
        def9,
        ghi4,
        jkl5,
        mno6, pqrs1, tuv2, wxyz3, space0,
        EditCart,
        CartPut, CartRemove,
        ProductSelection,
        EditQuantity,
        NextPaymentMethod,
        Back,
        Pay,Clear,Discount,
        Options,
        OpenCashDrawer,
        Layout,
        Special,
        PrintToggle,
        SwitchOrderPoint,
        PrintBill,
        TakeAwayToggle,
        AlphabetKey,
        CustomizedOrder,
        SalesPerson,
        OrderPointClose
    }
}
