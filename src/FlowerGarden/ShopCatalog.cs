namespace FlowerGarden {
	public struct ShopCatalog {
		// We use parameterless to avoid errors where we call the constructor with
		// different number of parameters and don't notice.
		public ShopCatalog(int parameterless) {
			// There is one slot per ProductId, and m_prices is indexed by the same ids. Prices
			// stay null until loaded.
			m_products = new ShopProduct[(int)ProductId.Count];
			for (int i = 0; i < (int)ProductId.Count; i++) {
				m_products[i] = new ShopProduct(0);
			}
			m_pricesLoaded = false;
			m_prices = new string[(int)ProductId.Count];
		}

		public ShopProduct[] m_products;

		public bool m_pricesLoaded;
		public string[] m_prices;
	}
}
