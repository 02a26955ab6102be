/*
 * Stores and reads values in MonkeyCache's file barrel under keys built from the value's type, the
 * company id and the caller's key, so equal keys for different types or companies are kept apart.
 * Entries last 30 days unless another lifetime is given.
 */
using MonkeyCache.FileStore;
using System;
using Xamarin.Essentials;

namespace SalesAnywhere.Model.Functional
{
	public class Cache
	{
		private const string applicationId = "com.cylalix.salesanywhere";
		private const string cacheKeyFormat = "{0}[{1}][{2}]";
		private static TimeSpan defaultExpireIn = new TimeSpan(30, 0, 0, 0);
		private string companyId;

		public Cache (string companyId)
		{
			Barrel.ApplicationId = applicationId;
			this.companyId = companyId;
		}

		private string GetCacheKey<T> (string key)
		{
			Type type = typeof(T);
			// Example: T string, company "C1" and key "k" give "System.String[C1][k]", so Get must
			// use the same T that Add used.
			return string.Format(cacheKeyFormat, type.ToString(), companyId, key);
		}

		public void Add<T> (string key, T data)
		{
			Add(key, data, defaultExpireIn);
		}

		public void Add<T> (string key, T data, TimeSpan expireIn)
		{
			Barrel.Current.Add(GetCacheKey<T>(key), data, expireIn);
		}

		public T Get<T> (string key)
		{
            string cacheKey = GetCacheKey<T>(key);
			// Expired entries under every key are purged on each read, before the lookup.
			Barrel.Current.EmptyExpired();
			return Barrel.Current.Get<T>(cacheKey);
		}

	}
}
