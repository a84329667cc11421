// Stand-in for FontAwesome.WPF: the icon names that the project's code, XAML and view attributes
// name (the real enum's values are the font's code points; this one carries only the names).
namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        None = 0,
        Android, Archive, ArrowCircleOutlineDown, ArrowCircleOutlineUp, BarChartOutline, Barcode,
        Bookmark, Calculator, CartPlus, Check, ChevronDown, ChevronUp, CircleOutline, Close, Cogs,
        Comment, Compress, Copy, Cube, Cubes, Cutlery, Desktop, Edit, Eraser, ExclamationCircle,
        ExclamationTriangle, Expand, Eye, File, FileOutline, FileText, FileTextOutline, Flag,
        FlagCheckered, FolderOpenOutline, FutbolOutline, History, InfoCircle, Key, Legal, LevelDown,
        LifeRing, Lock, LongArrowDown, LongArrowLeft, LongArrowUp, MinusCircle, Money, Pause, Pencil,
        Plus, Print, Random, Refresh, Reply, ReplyAll, Save, Search, Server, ShoppingCart,
        StarHalfFull, Th, Times, Truck, UnlockAlt, Usd, User, UserPlus, Users, YoutubeSquare
    }
}
