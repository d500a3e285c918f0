/*
 * Wraps a product list in an ISN_Result: the parameterless constructor passes false to the base
 * and leaves products null, while the list constructor passes true.
 */
using UnityEngine;
using System.Collections.Generic;


public class ISN_LoadStoreResult  : ISN_Result {

	private string _playerId;

	private List<IOSProductTemplate> _products;


	public ISN_LoadStoreResult() :base (false) {
       
	}

	public ISN_LoadStoreResult(List<IOSProductTemplate> products) :base (true) {
		_products = products;
	}


	public List<IOSProductTemplate> products {
		get {
			return _products;
		}
	}
}
