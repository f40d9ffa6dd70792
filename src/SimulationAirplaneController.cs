public class SimulationAirplaneController : AirplaneController
{
}
