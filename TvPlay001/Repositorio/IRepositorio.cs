/*
 * Repositories only promise IDisposable, so each one can sit in a using block.
 */
namespace TvPlay001.Repositorio
{
	public interface IRepositorio<T> : System.IDisposable
	{
	}
}
