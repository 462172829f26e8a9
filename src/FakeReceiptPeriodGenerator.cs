/// <summary>
/// Pairs of start and end values that describe a receipt period, plus a static lookup that returns
/// them by index from a fixed table.
/// </summary>
public struct FakeReceiptPeriod
{
    public long startDate;
    public long endDate;

    public FakeReceiptPeriod(long startDate, long endDate)
    {
        this.startDate = startDate;
        this.endDate = endDate;
    }
}

public static class FakeReceiptPeriodGenerator
{
    private static FakeReceiptPeriod[] period1 = new FakeReceiptPeriod[]
    {
        new FakeReceiptPeriod(1513686127000, 1516364527000),
        new FakeReceiptPeriod(1516364527000, 1519042927000),
        new FakeReceiptPeriod(1519042927000, 1521458527000),
        new FakeReceiptPeriod(1521458527000, 1522329614741)
    };

    private static FakeReceiptPeriod[] period2 = new FakeReceiptPeriod[]
    {
        new FakeReceiptPeriod(1513686127000, 1516364527000),
        new FakeReceiptPeriod(1516364527000, 1519042927000),
        new FakeReceiptPeriod(1521458527000, 1522329614741)
    };

    private static FakeReceiptPeriod[] period3 = new FakeReceiptPeriod[]
    {
        new FakeReceiptPeriod(1513686127000, 1516364527000),
        new FakeReceiptPeriod(1516364527000, 1519042927000),
        new FakeReceiptPeriod(1513686127000, 1516364527000),
        new FakeReceiptPeriod(1516364527000, 1519042927000)
    };

    /// <summary>
    /// This is the table GetPeriod reads, and array order is index order, so inserting an entry
    /// shifts every later index.
    /// </summary>
    private static FakeReceiptPeriod[] period4 = new FakeReceiptPeriod[]
    {
        new FakeReceiptPeriod(1462060800000, 1464652800000),
        new FakeReceiptPeriod(1464739200000, 1467244800000),
        new FakeReceiptPeriod(1467331200000, 1469923200000),
        new FakeReceiptPeriod(1470009600000, 1472601600000),
        new FakeReceiptPeriod(1480550400000, 1483142400000),
        new FakeReceiptPeriod(1483228800000, 1485820800000),
        new FakeReceiptPeriod(1485907200000, 1488240000000),
        new FakeReceiptPeriod(1488326400000, 1490918400000)
    };

    /// <summary>
    /// Returns the entry at index, or a period with both values zero once the index reaches the
    /// table length. With eight entries, GetPeriod(7) returns the last pair and GetPeriod(8) the
    /// zero pair. The index must not be negative, and the struct is copied on return.
    /// </summary>
    public static FakeReceiptPeriod GetPeriod(int index)
    {
        if (index >= period4.Length)
        {
            return new FakeReceiptPeriod(0, 0);
        }
        return period4[index];
    }
}
