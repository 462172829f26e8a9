/*
 * Serializable container for receipt fields, each kept as a raw string.
 */
using UnityEngine;

[System.Serializable]
public class AppleReceiptData
{
    public string status;
    public string receipt;
    public string latest_receipt;
    public string latest_receipt_info;
    public string pending_renewal_info;
}
