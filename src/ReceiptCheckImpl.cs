/*
 * Checks a receipt string through an enumerator that runs as a coroutine.
 */
using System.Collections;

public interface ReceiptCheckImpl 
{
	IEnumerator Check( string receipt ); 
}
