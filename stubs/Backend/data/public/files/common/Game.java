// Stand-in for the game: the launcher's client starts it after the install
// with the machine's java. It records that it started, for whom and with which
// profile, and exits.
import java.nio.file.Files;
import java.nio.file.Path;
import java.nio.file.StandardOpenOption;

public class Game {
    public static void main(String[] args) throws Exception {
        String line = "started for " + args[0] + " with profile " + args[1] + System.lineSeparator();
        Files.writeString(Path.of("game.log"), line, StandardOpenOption.CREATE, StandardOpenOption.APPEND);
        System.out.print(line);
    }
}
