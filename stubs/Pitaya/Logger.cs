// Stands in for Pitaya's Logger: the game only names the type (a using alias).
namespace Pitaya {
    public static class Logger {
    }
}
