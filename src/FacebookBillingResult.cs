/*
 * Plain container holding three strings, sku, payment_id and error, set by its constructor.
 */
using UnityEngine;

public class FacebookBillingResult
{
	public string sku;
	public string payment_id;
	public string error;

	public FacebookBillingResult(string _sku, string _payment_id, string _error)
	{
		this.sku = _sku;
		this.payment_id = _payment_id;
		this.error = _error;
	}
}
