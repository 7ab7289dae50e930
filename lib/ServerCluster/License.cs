namespace PELDEBEX.ServerCluster.License
{
	public enum ClientFeatureType { Comment }

	public enum Permission { AllowDeleteItems }
}
